using NaughtyAttributes;
using UnityEngine;

/// <summary>
/// Mission that walks an ordered list of waypoints; validating a waypoint moves forward, and a
/// failed one moves back.
/// </summary>
[System.Serializable]
public class MissionWaypoint : Mission
{
    [SerializeField]
    Waypoint[] m_waypoints;

    [SerializeField]
    GameObject[] m_locaters;

    Waypoint m_currentWaypoint;
    int m_waypointIndex;

    public Waypoint CurrentWaypoint
    {
        get
        {
            return m_currentWaypoint;
        }
    }

    public void OnWaypoint(bool validated)
    {
        m_currentWaypoint.ToggleWaypoint(false);

        if (validated)
        {
            // The timer starts on the first validated waypoint, not when the mission starts, and
            // is not started again when that waypoint is validated again while it runs.
            if(m_waypointIndex == 0 && m_hasTimeLimit && m_timer <= 0)
            {
                //Start timer
                m_timer = m_timeLimit;
                UnibusEvent.Unibus.Dispatch("StartTimer", m_timeLimit);
            }

            //If its the last waypoint, notify mission system.            
            if (m_waypointIndex == (m_waypoints.Length - 1))
            {
                EndMission(Status.SUCCEEDED);
                return;
            }

            m_waypointIndex++;
        }
        else
        {
            // A failed first waypoint stays the current one.
            m_waypointIndex = Mathf.Max(0, m_waypointIndex - 1);
        }

        SetCurrentWaypoint(m_waypointIndex);
    }

    public override void OnMissionStart(MissionSystem missionSystem)
    {
        base.OnMissionStart(missionSystem);

        m_waypointIndex = 0;        

        foreach(Waypoint waypoint in m_waypoints)
        {
            waypoint.SetMission(this);            
        }

        // With no waypoints, the locaters stay hidden and the mission waits for success from
        // outside.
        if (m_waypoints.Length == 0)
            return;

        SetCurrentWaypoint(m_waypointIndex);

        foreach (var location in m_locaters)
        {
            location.SetActive(true);
        }
    }

    /// <summary>
    /// Activates the waypoint and shows direction in UI.
    /// </summary>
    /// <param name="index"></param>
    public void SetCurrentWaypoint(int index)
    {
        // Uses the stored index field; the parameter is not read.
        m_currentWaypoint = m_waypoints[m_waypointIndex];
        m_currentWaypoint.ToggleWaypoint(true);
        UnibusEvent.Unibus.Dispatch<Mission>("MissionObjectives", this);
    }

    public override void EndMission(Status status)
    {
        base.EndMission(status);

        // Turn off waypoints.
        foreach (Waypoint waypoint in m_waypoints)
        {
            waypoint.SetMission(null);
            waypoint.ToggleWaypoint(false);
        }

        foreach(var location in m_locaters)
        {
            location.SetActive(false);
        }
    }

    [Button("Get Waypoints")]
    public void GetWaypoints()
    {
        // Taken from the children in hierarchy order, which sets the visiting order; all waypoints
        // start hidden.
        m_waypoints = GetComponentsInChildren<Waypoint>();

        foreach(Waypoint waypoint  in m_waypoints)
        {
            waypoint.ToggleWaypoint(false);
        }
    }

    public override string GetObjective(int index)
    {
        if (m_waypoints[index].ExpectObjects)
            return m_waypoints[index].GetObjective(index);

        // Example: after two of five waypoints the line reads "Reach the tree 2/5".
        return m_objectives[index] + " " + m_waypointIndex + "/" + m_waypoints.Length;
    }
}
