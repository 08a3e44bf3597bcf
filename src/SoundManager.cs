using UnityEngine;

/// <summary>
/// Plays each "PlaySound" request on a pooled Sound placed at the requested position.
/// </summary>
public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Must also be in the PoolerManager's list of poolable prefabs.
    /// </summary>
    [SerializeField] private Sound m_soundPrefab = null;

    #region Unity methods

    private void Awake()
    {
        this.BindUntilDestroy<SoundData>("PlaySound", OnPlaySound);
    }

    #endregion

    #region Unibus methods

    private void OnPlaySound(SoundData soundData)
    {
        if (soundData.SoundPack == null) return;
        var sound = (Sound)GameManager.Instance.PoolerManager.GetItemFromPool(m_soundPrefab);
        sound.transform.position = soundData.Position;
        sound.Play(soundData);
    }

    #endregion
}
