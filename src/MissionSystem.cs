/*
 * Collects the Mission components under this object, deactivates those for which the saving
 * manager's Load returns true, and gathers waypoints for unloaded waypoint missions. Missions are
 * then started by name or in list order. Before advancing, the index is taken from the current
 * mission's name, so a mission started by name still leads to the one after it in the list. Debug
 * helpers end the current started mission as succeeded or failed.
 */
using UnityEngine;

public class MissionSystem : Singleton<MissionSystem>
{
    [Header("Mission List")]
    [SerializeField]
    Mission[] m_missions;

    [Header("Current Mission")]
    [SerializeField]
    Mission m_currentMission;

    /// <summary>
    /// A value of -1 means no mission has been indexed yet, so the first StartNextMission call
    /// advances to index 0.
    /// </summary>
    int m_currentMissionIndex = -1;

    GameManager m_gameManager;

    public bool DebugMode;

    #region Accessors
    public Mission CurrentMission
    {
        get
        {
            return m_currentMission;
        }
    }

    public GameManager GameManager
    {
        set
        {
            m_gameManager = value;
        }
        get
        {
            return m_gameManager;
        }
    }

    #endregion

    public void Init(GameManager gameManager)
    {
        m_gameManager = gameManager;
        UpdateMissions();
    }

    void Update()
    {
        if(DebugMode)
        {
        }
    }

    /// <summary>
    /// When current mission is succeeded, the index for mission list is affected.
    /// </summary>
    public void OnMissionSucceeded()
    {
        // Only succeeding the last mission clears the current mission and broadcasts null; for any
        // earlier mission this method does nothing.
        if(m_currentMissionIndex >= m_missions.Length - 1)
        {
            m_currentMission = null;
            UnibusEvent.Unibus.Dispatch<Mission>("Mission", m_currentMission);
            return;
        }
    }
   
    public void StartMission(string name)
    {
        // Names are compared exactly and the first match wins. An unknown name leaves the current
        // mission unchanged.
        for(int i =0; i<m_missions.Length;i++)
        {
            if(m_missions[i].Name == name)
            {
                m_currentMission = m_missions[i];
                m_missions[i].OnMissionStart(this);
                break;
            }
        }
    }

    public void StartNextMission()
    {
        //To ensure that no mission is missed. eg Abandoning a mission and loading the save data.
        if(m_currentMission != null)
        {
            
            for (int i = 0; i < m_missions.Length; i++)
            {
                // There is no break, so if names repeat, the last match sets the index. For
                // example, a current mission at index 2 makes the index 3, and the mission at
                // index 3 starts.
                if (m_currentMission.Name == m_missions[i].Name)
                {
                    m_currentMissionIndex = i;
                }
            }
        }

        m_currentMissionIndex++;
        StartMission(m_missions[m_currentMissionIndex].Name);
    }

    void UpdateMissions()
    {
        // The order of the list follows the child hierarchy, which is the order StartNextMission
        // walks.
        m_missions = GetComponentsInChildren<Mission>();        

        if(m_gameManager == null)
        {
            m_gameManager = GameManager.Instance;
        }

        foreach (Mission m in m_missions)
        {
            // A mission for which Load returns true is deactivated. Only the remaining waypoint
            // missions collect their waypoints.
            if(m_gameManager.SavingManager.Load(m))
            {
                m.gameObject.SetActive(false);
            }
            else if(m is MissionWaypoint)
            {
                MissionWaypoint missionWaypoint = (MissionWaypoint)m;
                missionWaypoint.GetWaypoints();                
            }
        }
    }

    public void SucceedCurrentMission()
    {
        if(m_currentMission == null || m_currentMission.CurrentStatus != Mission.Status.STARTED)
        {
            Debug.Log("No current mission to succeed.");
            return;
        }

        m_currentMission.EndMission(Mission.Status.SUCCEEDED);
    }

    public void AbandonCurrentMission()
    {
        if(m_currentMission == null || m_currentMission.CurrentStatus != Mission.Status.STARTED)
        {
            Debug.Log("No current mission to abandon.");
            return;
        }

        m_currentMission.EndMission(Mission.Status.FAILED);
    }

    public bool IsLastMission(Mission mission)
    {
        // Missions are compared by name, so any mission sharing the last mission's name also
        // counts as last.
        return mission.Name == m_missions[m_missions.Length - 1].Name;
    }
}
