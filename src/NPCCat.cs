/*
 * Cat NPC for the "Sad cats" mission. Each event saying that mission has started toggles it
 * interactible, and highlighting shows a question mark. A Bird's interaction plays a sound and
 * toggles the cat off, which shows its dialog box and waypoint. When a "Waypoint" event names this
 * cat, it purrs, swaps the ball sprite for the happy one, notifies the mission system and becomes
 * solved.
 */
using DG.Tweening;
using NaughtyAttributes;
using UnityEngine;
using UnibusEvent;

public class NPCCat : Interactible
{
    #region Inspector Values
    [SerializeField, BoxGroup("Sounds")]
    private SoundPack m_interactSoundPack;

    [SerializeField, BoxGroup("Sounds")]
    private SoundPack m_solvedSoundPack;

    [SerializeField, BoxGroup("Dialog")]
    private GameObject m_dialogBox;

    [SerializeField, BoxGroup("Dialog")]
    private SpriteRenderer m_ballSprite;

    [SerializeField, BoxGroup("Dialog")]
    private SpriteRenderer m_happySprite;

    [SerializeField]
    private GameObject m_waypoint;

    [SerializeField, Space]
    private SpriteRenderer m_questionMarkSprite;
    #endregion

    #region Private Values
    private Bird m_bird;
    #endregion

    public override void OnStart()
    {
        base.OnStart();

        this.BindUntilDestroy<Interactible>("Waypoint", OnWaypointValidated);
        this.BindUntilDestroy<Mission>("Mission", OnMission);

        // The question mark stays hidden until the mission makes the cat interactible.
        m_questionMarkSprite.enabled = false;
    }

    private void OnMission(Mission mission)
    {
        if(mission != null && mission.Name == "Sad cats" && mission.CurrentStatus == Mission.Status.STARTED)
        {
            // Every STARTED event for this mission flips the interactible state again.
            ToggleInteractible();
        }
    }

    #region Interaction

    public override void Interact(Interactible interactible, Transform pickUpPoint)
    {
        base.Interact(interactible, pickUpPoint);

        // The base interaction still runs for a solved cat; only the sound and toggle are skipped.
        if (m_isSolved)
            return;

        // Only the first interactor is stored.
        if (m_bird == null)
            m_bird = (Bird)interactible;

        if (m_interactSoundPack != null)
            Unibus.Dispatch<SoundData>("PlaySound", new SoundData(m_interactSoundPack, m_transform.position));

        ToggleInteractible();
    }

    public override void ToggleInteractible()
    {
        base.ToggleInteractible();

        ToggleHighlight(m_isAllowed);
        // The dialog box and waypoint are visible exactly while the cat is not interactible, which
        // is the opposite of the highlight.
        m_dialogBox.SetActive(!m_isAllowed);
        m_waypoint.SetActive(!m_isAllowed);
    }

    public override void ToggleHighlight(bool toggle)
    {
        base.ToggleHighlight(toggle);

        m_questionMarkSprite.enabled = toggle;
    }

    #endregion

    private void OnWaypointValidated(Interactible interactible)
    {
        // Every cat receives each waypoint event, so only the one it names reacts.
        if(interactible == this)
        {
            if (m_solvedSoundPack != null)
                Unibus.Dispatch<SoundData>("PlaySound", new SoundData(m_solvedSoundPack, "purr", m_transform.position));

            m_dialogBox.SetActive(true);

            m_ballSprite.enabled = false;
            m_happySprite.enabled = true;

            NotifyMissionSytem();

            m_isSolved = true;
        }
    }
}
