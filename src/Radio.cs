/*
 * Runs radio channels that move through their clip lists on game time even when nothing is
 * listening, so a source that tunes in later starts partway through a song. Awake starts each
 * channel and Update advances each one every frame. PlayCurrentRadioSong copies a channel's
 * current clip and elapsed time into an AudioSource and plays it. Each channel loops its playlist
 * and dispatches "Radio" whenever it moves to the next clip.
 */
using NaughtyAttributes;
using System.Collections.Generic;
using UnityEngine;

public class Radio : Singleton<Radio>
{
    [SerializeField] private Channel[] m_channels = null;

    #region Public methods

    public void PlayCurrentRadioSong(ref AudioSource audioSource, int channelIndex)
    {
        if (audioSource == null)
        {
            Debug.LogError("The audiosource you try to set for the radio is null");
            return;
        }
        // The channel index wraps: index 5 with 3 channels selects channel 2.
        audioSource.clip = m_channels[channelIndex % m_channels.Length].CurrentClip;
        // Seeks to the channel's elapsed time so the song continues where the channel is.
        audioSource.time = m_channels[channelIndex % m_channels.Length].CurrenClipStartingTime;
        audioSource.Play();
    }

    #endregion

    #region Unity methods

    protected override void Awake()
    {
        base.Awake();
        foreach (var channel in m_channels)
        {
            channel.Start();
        }
    }

    private void Update()
    {
        for(int i = 0; i < m_channels.Length; i++)
        {
            m_channels[i].Update();
        }
    }

    #endregion

    #region Class

    [System.Serializable]
    public class Channel
    {
        public string Name = System.String.Empty;
        [SerializeField][ReorderableList] private List<AudioClip> m_audioClips = new List<AudioClip>();

        private AudioClip m_currentClip = null;
        /// <summary>
        /// Starts at -1 so the first PlayNextSong lands on clip 0.
        /// </summary>
        private int m_currentClipIndex = -1;
        private float m_currentClipDuration = 0;
        private float m_timer = 0;

        public AudioClip CurrentClip => m_currentClip;
        public float CurrenClipStartingTime => m_timer;

        public void Start()
        {
            // A channel with no clips keeps a null current clip.
            if (m_audioClips.Count == 0) return;
            PlayNextSong();
        }

        public void Update()
        {
            // A negative timer means the channel is halted; a channel with no clips never moves on.
            if (m_timer < 0 || m_audioClips.Count == 0) return;
            m_timer += Time.deltaTime;
            if (m_timer >= m_currentClipDuration)
            {
                OnClipEnd();
            }
        }

        public void PlayNextSong()
        {
            m_currentClipIndex += 1;
            // The playlist wraps: with 3 clips, index 3 plays clip 0 again.
            m_currentClip = m_audioClips[m_currentClipIndex % m_audioClips.Count];
            m_currentClipDuration = m_currentClip.length;
            m_timer = 0;
        }

        private void OnClipEnd()
        {
            PlayNextSong();
            // Dispatched after advancing, so listeners that read CurrentClip get the new song.
            UnibusEvent.Unibus.Dispatch("Radio");
        }
    }

    #endregion
}
