using UnityEngine;

/// <summary>
/// A request to play a clip of a pack: by name when ClipName is set, by Index when it is 0 or more,
/// otherwise at random or the first one as the pack says.
/// </summary>
public class SoundData
{
    public SoundPack SoundPack { get; }
    public string ClipName { get; }
    public int Index { get; } = -1;
    public Vector3 Position { get; }

    public SoundData(SoundPack soundPack) : this(soundPack, string.Empty, Vector3.zero) { }

    public SoundData(SoundPack soundPack, Vector3 position) : this(soundPack, string.Empty, position) { }

    public SoundData(SoundPack soundPack, string clipName) : this(soundPack, clipName, Vector3.zero) { }

    public SoundData(SoundPack soundPack, string clipName, Vector3 position)
    {
        SoundPack = soundPack;
        // An unset serialized name counts as no name, as an empty string does in the editor.
        ClipName = clipName ?? string.Empty;
        Position = position;
    }

    #region Clip infos

    // Each returns null when no clip fits.
    public AudioClipInfo GetClipInfoByName()
    {
        var clips = GetClips();
        return clips == null ? null : System.Array.Find(clips, clip => clip.Name == ClipName);
    }

    public AudioClipInfo GetClipInfoByIndex()
    {
        var clips = GetClips();
        return clips == null || Index < 0 || Index >= clips.Length ? null : clips[Index];
    }

    public AudioClipInfo GetRandomClipInfo()
    {
        var clips = GetClips();
        return clips == null ? null : clips[Random.Range(0, clips.Length)];
    }

    public AudioClipInfo GetFirstClipInfo()
    {
        var clips = GetClips();
        return clips == null ? null : clips[0];
    }

    /// <summary>
    /// The pack's clips, or null when there is no pack or no clip.
    /// </summary>
    private AudioClipInfo[] GetClips()
    {
        if (SoundPack == null || SoundPack.AudioClips == null || SoundPack.AudioClips.Length == 0) return null;
        return SoundPack.AudioClips;
    }

    #endregion
}
