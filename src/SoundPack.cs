/*
 * Data asset describing how a group of clips is played. Each clip carries a name, the clip and a
 * normalised start and end range. The pack sets the mixer group, random selection, looping, pitch
 * and volume ranges, and 3D settings. Sound picks one clip entry and rolls volume and pitch within
 * the pack's min and max vectors on each play.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Audio;
[System.Serializable]
public class AudioClipInfo
{
    [SerializeField] private string m_name = System.String.Empty;
    [SerializeField] private AudioClip m_clip = null;
    /// <summary>
    /// Start and end as fractions of clip length: (0.25, 0.75) on a 4 s clip plays from 1 s to 3 s.
    /// </summary>
    [SerializeField] private Vector2 m_clipStartEnd = new Vector2(0, 1);

    public string Name => m_name;
    public AudioClip Clip => m_clip;
    public Vector2 ClipStartEnd => m_clipStartEnd;

}

public class SoundPack : ScriptableObject
{
    [SerializeField] private AudioClipInfo[] m_audioClips = null;
    [Space][SerializeField] private AudioMixerGroup m_audioMixerGroup = null;
    [Space][SerializeField] private bool m_random = false;
    [SerializeField] private bool m_loop = false;
    [Space][SerializeField] private bool m_is3D = false;
    /// <summary>
    /// x and y are the bounds of a random roll made on each play.
    /// </summary>
    [SerializeField][MinMaxSlider(0.5f, 1.5f)] private Vector2 m_pitch = Vector2.one;
    [SerializeField][MinMaxSlider(0, 1)] private Vector2 m_volume = Vector2.one;
    /// <summary>
    /// The 3D settings below apply only when m_is3D is set.
    /// </summary>
    [SerializeField][Slider(0, 360)][ShowIf("m_is3D")] private float m_spread = 360;
    [SerializeField][ShowIf("m_is3D")] private AudioRolloffMode m_rollOffMode = AudioRolloffMode.Linear;
    /// <summary>
    /// x is the minimum distance and y the maximum, passed to the AudioSource.
    /// </summary>
    [SerializeField][MinMaxSlider(0, 500)][ShowIf("m_is3D")] private Vector2 m_minMaxdistance = new Vector2(1, 10);

    public AudioClipInfo[] AudioClips => m_audioClips;
    public AudioMixerGroup AudioMixerGroup => m_audioMixerGroup;
    public bool Random => m_random;
    public bool Loop => m_loop;
    public Vector2 Pitch => m_pitch;
    public Vector2 Volume => m_volume;

    public bool Is3D => m_is3D;
    public float Spread => m_spread;
    public AudioRolloffMode RolloffMode => m_rollOffMode;
    public Vector2 MinMaxDistance => m_minMaxdistance;

}
