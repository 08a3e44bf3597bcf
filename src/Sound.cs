using UnityEngine;

/// <summary>
/// Pooled one-shot or looping audio source; non-looping sounds return themselves to the pool when
/// their clip range ends.
/// </summary>
public class Sound : MonoBehaviour, IPoolable
{
    [SerializeField] private AudioSource m_audioSource = null;

    private Pooler m_pooler;
    private AudioClipInfo m_clipInfo;

    #region IPoolable

    public Transform GetTransform()
    {
        return transform;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
    
    public void OnInitFromPool(Pooler ownerPool)
    {
        gameObject.SetActive(true);
        m_pooler = ownerPool;
    }

    public void OnReturnToPool()
    {
        gameObject.SetActive(false);
        // A sound stopped early must not be returned again by its pending timed return.
        CancelInvoke(nameof(ReturnToPool));
        // Unparents so a sound attached to a moving object is not destroyed or dragged along while
        // idle in the pool.
        transform.SetParent(null);
    }

    #endregion

    #region Unibus methods

    public void Play(SoundData soundData)   
    {
        // A request with no matching clip gives the Sound straight back.
        if (!Init(soundData))
        {
            ReturnToPool();
            return;
        }
        m_audioSource.Play();
        // Looping sounds never return by themselves and must be ended with Stop.
        if (!soundData.SoundPack.Loop)
        {
            // Remaining time in the trimmed range at the played pitch: a 4 s clip with range
            // 0.25..0.75 starts at 1 s, so it returns after (3 - 1) / pitch s.
            float invokeDuration = (m_clipInfo.ClipStartEnd.y * m_clipInfo.Clip.length - m_audioSource.time) / m_audioSource.pitch;
            Invoke(nameof(ReturnToPool), invokeDuration);
        }
    }

    public void Stop()
    {
        m_audioSource.Stop();
        ReturnToPool();
    }

    #endregion

    #region Private methods

    private bool Init(SoundData soundData)
    {
        var soundPack = soundData.SoundPack;
        //found clip info according to the type of SoundData given;
        if (soundData.ClipName != System.String.Empty)
            m_clipInfo = soundData.GetClipInfoByName();
        else if (soundData.Index >= 0)
            m_clipInfo = soundData.GetClipInfoByIndex();
        else if (soundPack.Random)
            m_clipInfo = soundData.GetRandomClipInfo();
        else
            m_clipInfo = soundData.GetFirstClipInfo();

        // No matching clip leaves the source untouched and nothing is played.
        if (m_clipInfo == null) return false;
        //Set the proper informations to AudioSource
        m_audioSource.clip = m_clipInfo.Clip;
        m_audioSource.time = m_clipInfo.ClipStartEnd.x * m_clipInfo.Clip.length;
        m_audioSource.outputAudioMixerGroup = soundPack.AudioMixerGroup;
        m_audioSource.loop = soundPack.Loop;
        m_audioSource.volume = Random.Range(soundPack.Volume.x, soundPack.Volume.y);
        m_audioSource.pitch = Random.Range(soundPack.Pitch.x, soundPack.Pitch.y);

        //If the sound is a 3D sound
        m_audioSource.spatialBlend = soundPack.Is3D ? 1 : 0;
        // 2D sounds skip the distance settings; they keep whatever a previous 3D use set, but
        // spatialBlend 0 makes them unused.
        if (!soundPack.Is3D) return true;
        m_audioSource.spread = soundPack.Spread;
        m_audioSource.rolloffMode = soundPack.RolloffMode;
        m_audioSource.minDistance = soundPack.MinMaxDistance.x;
        m_audioSource.maxDistance = soundPack.MinMaxDistance.y;
        return true;
    }

    private void ReturnToPool()
    {
        m_pooler.ReturnToPool(this);
    }

    #endregion
}
