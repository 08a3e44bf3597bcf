/*
 * Base class for missions. Starting a mission stores the MissionSystem, marks the mission started,
 * enables the component so Update runs, and broadcasts it. Ending a mission stores the final
 * status, stops any broadcast timer, runs the success or failure handler, then clears the timer
 * and disables the component. Update counts down only while a time limit is set and the timer is
 * positive, and fails the mission at zero; subclasses decide when to set the timer. On success the
 * mission reports to the system, saves itself, pays coins, activates its listed objects and saves
 * any purchasable item among them.
 */
using UnityEngine;

using NaughtyAttributes;
using UnityEngine.Analytics;

[System.Serializable]
public abstract class Mission : MonoBehaviour
{
    [SerializeField]
    protected string[] m_objectives;

    [SerializeField]
    string m_name = string.Empty;

    [SerializeField]
    [ReadOnly]
    Status m_currentStatus;

    protected MissionSystem m_missionSystem;

    //Timer
    [SerializeField]
    protected bool m_hasTimeLimit;

    [SerializeField]
    [ShowIf("m_hasTimeLimit")]
    protected float m_timeLimit = 60;

    //Reward piece
    [Header("On Mission Success")]
    [SerializeField]
    [Slider(1, 1000)]
    protected int m_birdCoinReward = 10;

    [SerializeField]
    protected GameObject[] m_gameObjectsToEnable;

    [SerializeField]
    protected string m_rewardText;

    protected float m_timer;

    public enum Status
    {
        NOT_STARTED,
        STARTED,
        SUCCEEDED,
        FAILED

    }

    #region Accessors
    public string Name
    {
        get
        {
            return m_name;
        }
    }

    public string[] Objectives
    {
        get
        {
            return m_objectives;
        }
    }

    public Status CurrentStatus
    {
        get
        {
            return m_currentStatus;
        }
    }

    public string RewardText
    {
        get
        {
            return m_rewardText;
        }
    }
    #endregion
  
    void Update()
    {
        // A timer of zero means no countdown is running. For example, a limit of 60 seconds at
        // 0.02 seconds per frame fails the mission after about 3000 frames, and the timer is
        // clamped to 0 before EndMission runs.
        if(m_hasTimeLimit && m_timer > 0)
        {
            m_timer -= Time.deltaTime;
            if(m_timer <= 0)
            {
                m_timer = 0;
                EndMission(Status.FAILED);
            }
        }
    }

    public virtual void OnMissionStart(MissionSystem missionSystem)
    {
        m_missionSystem = missionSystem;

        m_currentStatus = Status.STARTED;

        m_missionSystem.GameManager.Log(Name + "-- Mission Started", Color.cyan, 2f);
        // Enabling the component here is what lets Update run the countdown for this mission.
        enabled = true;

        UnibusEvent.Unibus.Dispatch<Mission>("Mission", this);
    }

    public virtual void EndMission(Status status)
    {
        m_currentStatus = status;

        if (m_hasTimeLimit)
        {
            UnibusEvent.Unibus.Dispatch("StopTimer");
        }

        // Any status other than SUCCEEDED or FAILED skips both handlers, but the status is still
        // stored and the component is still disabled.
        if (status == Status.SUCCEEDED)
        {
            OnMissionSuccess();
        }
        else if (status == Status.FAILED)
        {
            OnMissionFailed();
        }
       
        // Disabling the component stops Update, so the timer cannot fail a mission that has
        // already ended; clearing it keeps a mission taken again from resuming the old countdown.
        m_timer = 0;
        enabled = false;
    }

    public virtual void OnMissionSuccess()
    {
        AnalyticsEvent.LevelComplete(m_name);

        UnibusEvent.Unibus.Dispatch<Mission>("Mission", this);

        m_missionSystem.OnMissionSucceeded();
        // The mission is saved before the coins are paid and the unlock objects are activated.
        m_missionSystem.GameManager.SavingManager.Save(this);

        //Give Reward
        m_missionSystem.GameManager.Player.AffectMoney(m_birdCoinReward);

        for (int i = 0; i < m_gameObjectsToEnable.Length; i++)
        {
            m_gameObjectsToEnable[i].SetActive(true);
            //Save state for purchasable items
            PurchasableItem purchasableItem = m_gameObjectsToEnable[i].GetComponent<PurchasableItem>();
            if (purchasableItem != null)
            {
                m_missionSystem.GameManager.SavingManager.Save(purchasableItem);
            }
        }
    }

    public virtual void OnMissionFailed()
    {
        AnalyticsEvent.LevelFail(m_name);
        UnibusEvent.Unibus.Dispatch<Mission>("Mission", this);
    }

    /// <summary>
    /// The base version returns empty text; subclasses build objective lines that include progress.
    /// </summary>
    public virtual string GetObjective(int index)
    {
        return string.Empty;
    }
}
