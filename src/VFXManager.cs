using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays each "PlayVFX" request on a pooled VFX and stops, on "StopVFX", those started with equal
/// data.
/// </summary>
public class VFXManager : MonoBehaviour
{
    private List<KeyValuePair<VFXData, VFX>> m_playingVFX = new List<KeyValuePair<VFXData, VFX>>();

    #region Unity methods

    private void Awake()
    {
        this.BindUntilDestroy<VFXData>("PlayVFX", OnPlayVFX);
        this.BindUntilDestroy<VFXData>("StopVFX", OnStopVFX);
    }

    #endregion

    #region Unibus methods

    private void OnPlayVFX(VFXData vfxData)
    {
        VFXPack pack = vfxData.VFXPack;
        if (pack == null) return;

        // By name when it matches, else at random or the first as the pack says.
        VFXInfo vfxInfo = null;
        if (!string.IsNullOrEmpty(vfxData.Name))
            vfxInfo = System.Array.Find(pack.VFXInfo, info => info.Name == vfxData.Name);
        if (vfxInfo == null)
            vfxInfo = pack.Random ? pack.VFXInfo[Random.Range(0, pack.VFXInfo.Length)] : pack.VFXInfo[0];

        var vfx = (VFX)GameManager.Instance.PoolerManager.GetItemFromPool(vfxInfo.Vfx);
        if (vfx == null) return;

        Transform vfxTransform = vfx.transform;
        if (vfxData.Parent != null)
        {
            vfxTransform.SetParent(vfxData.Parent);
            vfxTransform.localPosition = vfxData.Position;
        }
        else
        {
            vfxTransform.SetParent(null);
            vfxTransform.position = vfxData.Position;
        }

        // A pooled VFX reused here no longer belongs to the request that started it before.
        m_playingVFX.RemoveAll(pair => pair.Value == vfx);
        m_playingVFX.Add(new KeyValuePair<VFXData, VFX>(vfxData, vfx));
        vfx.Play(vfxData);
    }

    private void OnStopVFX(VFXData vfxData)
    {
        for (int i = m_playingVFX.Count - 1; i >= 0; i--)
        {
            if (m_playingVFX[i].Key.Equals(vfxData))
            {
                m_playingVFX[i].Value.Stop();
                m_playingVFX.RemoveAt(i);
            }
        }
    }

    #endregion
}
