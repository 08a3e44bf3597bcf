/*
 * NPC that hands out missions in the order of its name list. On start it restores progress from
 * the save and shows the dialog bubble for the current input device, unless every mission is
 * finished. Interacting starts the current mission and makes the NPC non-interactible. Mission
 * events for its own missions make it interactible again after a failure or after a success that
 * is not the last mission, advancing the index and saving. Success of the second mission also
 * schedules picking up the first gathered object.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class MissionGiver : Interactible
{
    #region Inspector values
    [SerializeField]
    private string[] m_missionName;
    #endregion

    #region Consts
    private const string m_interactParam = "Interact";
    private const string m_missionEndParam = "MissionEnd";
    #endregion

    #region Private values
    /// <summary>
    /// Set to one past each mission that succeeded, whether during this session or loaded from the
    /// save.
    /// </summary>
    private int m_availableMissionIndex;
    #endregion

    [Header("Extra")]
    #region Inspector values
    [SerializeField]
    private Transform m_pickUpTransform;
    [SerializeField]
    private GameObject m_dialogBubble;
    [SerializeField]
    private GameObject m_dialogBubbleJoystick;
    [SerializeField]
    private SoundPack m_birdSongSoundPack;
    #endregion

    #region Private values
    private bool m_firstInteractionDone;
    #endregion

    public override void OnStart()
    {
        base.OnStart();

        this.BindUntilDestroy<Mission>("Mission", OnMission);

        LoadLastAvailableMissionIndex();

        // With all missions saved as finished both bubbles stay hidden; otherwise only the bubble
        // matching the plugged input device is shown.
        if (m_gameManager.SavingManager.LoadFinishMissions())
        {
            m_dialogBubble.SetActive(false);
            m_dialogBubbleJoystick.SetActive(false);
		}
        else
        {
			m_dialogBubble.SetActive(!InputManager.Instance.JoystickPlugged);
			m_dialogBubbleJoystick.SetActive(InputManager.Instance.JoystickPlugged);
		}
    }

    #region Interaction

    public override void Interact(Interactible interactible, Transform pickUpPoint)
    {
        base.Interact(interactible, pickUpPoint);

        m_gameManager.MissionSystem.StartMission(m_missionName[m_availableMissionIndex]);
        m_animator.SetTrigger(m_interactParam);
        // Turns interaction off while the mission runs; OnMission turns it back on.
        ToggleInteractible();
    }

    public override void ToggleInteractible()
    {
        base.ToggleInteractible();

        ToggleHighlight(m_isAllowed);

        // Highlight, input activation and the MissionEnd animation all follow the state that the
        // base toggle just set.
        ActivationType = m_isAllowed ? ActivationType.ON_INPUT : ActivationType.NONE;

        if (m_isAllowed)
            m_animator.SetTrigger(m_missionEndParam);
    }

    public override void ToggleHighlight(bool toggle)
    {
        base.ToggleHighlight(toggle);

        // Only the bubble for the current input device is shown or hidden.
        if (InputManager.Instance.JoystickPlugged)
            m_dialogBubbleJoystick.SetActive(toggle);
        else
            m_dialogBubble.SetActive(toggle);
    }

    #endregion

    private void OnMission(Mission mission)
    {
        // The mission system sends null once its last mission succeeds.
        if(mission == null || !HasThisMission(mission))
            return;

        if(mission.CurrentStatus == Mission.Status.SUCCEEDED)
        {
            // Advances the index so the next interaction starts the following mission.
            OnMissionSuccess(GetMissionIndex(mission));

            // Make the farmer pick up a chicken
            if (m_missionName.Length > 1 && mission.Name == m_missionName[1])
            {
                // Assumes the second mission is a waypoint mission; any other mission type under
                // that name would fail this cast. A waypoint that expects no objects has none.
                MissionWaypoint missionWaypoint = (MissionWaypoint)mission;
                // When GatheredObjects is null, the ?. gives null, and a null compared with 0 is
                // false, so no pick-up starts.
                if(missionWaypoint.CurrentWaypoint.GatheredObjects?[0].Count > 0)
                    StartCoroutine(PickUp(missionWaypoint.CurrentWaypoint.GatheredObjects[0][0]));
            }

            // After the last mission the giver stays non-interactible and no save is written here.
            if(!m_gameManager.MissionSystem.IsLastMission(mission))
			{
				ToggleInteractible();

				// Save only when the mission is sucessfully completed
				m_gameManager.SavingManager.SaveFinishMissions();
			}
        }
        else if(mission.CurrentStatus == Mission.Status.FAILED)
        {
            ToggleInteractible();
        }
    }

    private bool HasThisMission(Mission mission)
    {
        for(int i = 0;  i < m_missionName.Length; i++)
        {
            if (mission.Name == m_missionName[i])
                return true;
        }

        return false;
    }

    private void OnMissionSuccess(int index, bool viaLoaded = false)
    {
        // The last mission, when reached through loading, toggles interaction instead of advancing
        // the index, so the index stays on that mission.
        if(index == m_missionName.Length - 1)
        {
            if (viaLoaded)
            {                    
                ToggleInteractible();
                return;
            }
        }

        m_availableMissionIndex = index + 1;
    }

    private int GetMissionIndex(Mission mission)
    {
        for(int i = 0; i < m_missionName.Length; i++)
        {
            if (m_missionName[i] == mission.Name)
                return i;
        }

        // A name not in the list gives 0; OnMission only calls this after HasThisMission has
        // matched the name.
        return 0;
    }

    private int LoadLastAvailableMissionIndex()
    {
        int missionIndex = 0;
        for (int i = 0; i < m_missionName.Length; i++)
        {
            // Saved missions advance the index in list order. With three names and missions 0 and
            // 1 saved, the index becomes 1 and then 2.
            if (m_gameManager.SavingManager.LoadMission(m_missionName[i]))
            {
                missionIndex = i;
                OnMissionSuccess(missionIndex, true);
            }
        }

        return missionIndex;
    }

    private IEnumerator PickUp(Interactible otherInteractible)
    {
        yield return new WaitForSeconds(1f);

        // Unity's overloaded null check also rejects an object destroyed during the one-second
        // wait.
        if(otherInteractible != null)
		{
			m_animator.SetTrigger(m_interactParam);
			// The other interactible is toggled before it is handed this NPC and its pick-up
			// transform.
			otherInteractible.ToggleInteractible();
			otherInteractible.Interact(this, m_pickUpTransform);
		}
    }
}
