/*
 * Data asset listing named VFX prefabs, with flags for random selection and looping; VFX.Play
 * reads Loop to decide whether to schedule its own stop.
 */
using UnityEngine;
[System.Serializable]
public class VFXInfo
{
    [SerializeField] private string m_name = System.String.Empty;
    [SerializeField] private VFX m_vfx = null;

    public string Name => m_name;
    public VFX Vfx => m_vfx;
}

public class VFXPack : ScriptableObject
{ 
    [SerializeField] private VFXInfo[] m_vfxInfo = null;
    [SerializeField] private bool m_random = false;
    [SerializeField] private bool m_loop = false;

    public VFXInfo[] VFXInfo => m_vfxInfo;
    public bool Random => m_random;
    public bool Loop => m_loop;
}
