/*
 * Radio that a Bird switches on by interacting with it, which also notifies the mission system.
 * While it is on, it replays its channel's current song on each "Radio" event, and usage moves to
 * the next channel. Update rate-limits channel changes with a timer that only runs while the box
 * is on. Trigger enter and exit tell agents in the "Agent" layer when they come into or leave
 * range. The volume trigger and particles are active only while the radio is on.
 */
using UnityEngine;
using UnibusEvent;

public class BoomBox : Interactible
{
    #region Inspector values
    [Header("BoomBox")]
    [SerializeField]
    private AudioSource m_audioSource;
    [SerializeField]
    private GameObject m_volumeTrigger;
    [SerializeField]
    private GameObject m_particleSystem;
    [SerializeField]
    private bool m_isOn;
    #endregion

    #region Private values
    private int m_radioChannelIndex = 0;
    private float m_changeStationTimer = 0f;
    /// <summary>
    /// Minimum seconds between channel changes. The timer starts at 0 and advances only while the
    /// radio is on, so a box that has never been on cannot change channel.
    /// </summary>
    private float m_changeStationAnimDuration = 0.25f;
    #endregion

    #region Properties
    private bool CanChangeStation => m_changeStationTimer >= m_changeStationAnimDuration;
    #endregion

    public override void OnStart()
    {
        base.OnStart();

        // Binding before the radio is turned on means a "Radio" event arriving later reaches a box
        // that is already on.
        this.BindUntilDestroy("Radio", OnNextSongStart);
        // Applies the inspector's starting state, so a box set to off begins paused, with its
        // trigger and particles hidden.
        ToggleRadio(m_isOn);
    }

    private void Update()
    {
        if (m_gameManager == null || !m_isOn)
            return;

        if (m_changeStationTimer < m_changeStationAnimDuration)
        {
            m_changeStationTimer += Time.deltaTime;
        }
    }

    #region Interaction
    public override void Interact(Interactible interactible, Transform pickUpPoint)
    {
        base.Interact(interactible, pickUpPoint);

        // Once the box is on, further interactions neither restart the song nor notify the mission
        // system again.
        if (m_isOn)
            return;

        if (interactible is Bird)
        {
            ToggleRadio(true);
            NotifyMissionSytem();
        }
    }

    public override void OnUsage()
    {
        base.OnUsage();

        if (CanChangeStation) {
            ChangeRadioChannel();
            // Resetting the timer makes the next change wait a full 0.25 s.
            m_changeStationTimer = 0f;
        }
    }
    #endregion

    private void OnNextSongStart()
    {
        if (m_isOn)
        {
            Radio.Instance.PlayCurrentRadioSong(ref m_audioSource, m_radioChannelIndex);
        }
    }

    private void ToggleRadio(bool toggle)
    {
        if (toggle)
        {
            Radio.Instance.PlayCurrentRadioSong(ref m_audioSource, m_radioChannelIndex);

            m_volumeTrigger.SetActive(true);
            m_particleSystem.SetActive(true);
            m_isOn = true;
        }
        else
        {
            m_audioSource.Pause();

            m_volumeTrigger.SetActive(false);
            m_particleSystem.SetActive(false);
            m_isOn = false;
        }
    }

    private void ChangeRadioChannel()
    {
        Unibus.Dispatch("ChangeRadioStation");
        // Only the index changes here; which song an index gives is decided inside Radio.
        m_radioChannelIndex++;
        Radio.Instance.PlayCurrentRadioSong(ref m_audioSource, m_radioChannelIndex);
    }

    /// <summary> Used to define behaviour when an agent enters the boombox's effect</summary>
    private void OnTriggerEnter(Collider other)
    {
        // The collider may belong to a child of the agent, so the Agent component is looked up in
        // the parents.
        if (Utils.CompareLayers(other.gameObject.layer, LayerMask.GetMask("Agent")))
        {
            var agent = other.GetComponentInParent<Agent>();

            if (agent != null)
                agent.OnBoomboxEnter();
        }
    }

    /// <summary> Used to define behaviour when an agent gets out of the boombox's effect </summary>
    private void OnTriggerExit(Collider other)
	{
        if (Utils.CompareLayers(other.gameObject.layer, LayerMask.GetMask("Agent")))
        {
            var agent = other.GetComponentInParent<Agent>();

            if (agent != null)
                agent.OnBoomboxExit();
        }
    }
}
