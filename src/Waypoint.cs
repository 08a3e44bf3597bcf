/*
 * A trigger point for waypoint missions with two modes. Without expected objects, it validates
 * when a collider on the Player layer enters. With expected objects, interactibles entering on the
 * Interaction layer are matched by category and subcategory, stored once per expected entry and
 * toggled, and the waypoint validates once every entry reaches its amount. Validation plays an
 * optional sound, broadcasts the parent interactible, hides the waypoint and its highlights, and
 * reports to the owning mission. Showing the waypoint rescans the scene for matching interactibles
 * and highlights them.
 */
using NaughtyAttributes;
using System.Collections.Generic;
using UnityEngine;

public class Waypoint : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Set to true for npc that want to receive an item")]
    bool m_disableOnStart = true;

    [SerializeField]
    [Tooltip("Untick this for pick up objects")]
    bool m_expectObjects = true;

    [SerializeField]
    SoundPack m_soundPack;

    [ShowIf("m_expectObjects")]
    [SerializeField]
    ObjectInfo[] m_expectedObjectInfo;


    MissionWaypoint m_myMission;
    /// <summary>
    /// The gathered and tracked lists run parallel to m_expectedObjectInfo. They exist only when
    /// objects are expected, because Awake returns before building them otherwise.
    /// </summary>
    List<Interactible>[] m_gatheredObjects;

    List<Interactible>[] m_trackedInteractible;

    [SerializeField]
    Interactible m_parentInteractible;

    #region Properties
    public bool ExpectObjects
    {
        get
        {
            return m_expectObjects;
        }
    }

    public Vector3 Position
    {
        get
        {
            return transform.position;
        }
    }

    public List<Interactible>[] GatheredObjects
    {
        get
        {
            return m_gatheredObjects;
        }
    }
    #endregion

    void Awake()
    {
        if(m_disableOnStart)
        {
            // Awake keeps running after the object is deactivated. At this point
            // m_trackedInteractible is still null, which the hide branch of
            // ToggleHighlighOfExpectedObjects checks for.
            ToggleWaypoint(false);
        }      
        
        //Setup array
        if(!m_expectObjects)
        {
            return;
        }        
        m_gatheredObjects = new List<Interactible>[m_expectedObjectInfo.Length];

        for(int i =0; i<m_gatheredObjects.Length;i++)
        {
            m_gatheredObjects[i] = new List<Interactible>(3);
        }

        m_trackedInteractible = new List<Interactible>[m_expectedObjectInfo.Length];

        for (int i = 0; i <m_expectedObjectInfo.Length; i++)
        {
            m_trackedInteractible[i] = new List<Interactible>(3);
        }
    }

    ///Check if colliders is for present or player.
    ///Check Item category and subcategory from what the waypoint expect
    void OnTriggerEnter(Collider other)
    {       

        if(!m_expectObjects)
        {
            // A pick-up waypoint validates as soon as the player touches it.
            if (!Utils.CompareLayers(other.gameObject.layer, LayerMask.GetMask("Player")))
                return;

            ValidateWaypoint(true);
            return;
        }

        if (!Utils.CompareLayers(other.gameObject.layer, LayerMask.GetMask("Interaction")))
            return;        

        // Looking in the parents lets a trigger on a child collider resolve to its Interactible.
        Interactible interactible = other.GetComponentInParent<Interactible>();
        if (interactible == null)
            return;

        //Check what the object is
        for(int i=0;i<m_expectedObjectInfo.Length;i++)
        {
            if(interactible.Info.Category != m_expectedObjectInfo[i].Category)
            {
                continue;
            }
            
            if(string.IsNullOrEmpty(m_expectedObjectInfo[i].SubCategory) || 
                interactible.Info.SubCategory == m_expectedObjectInfo[i].SubCategory)
            {
                // The Contains check keeps a repeat entry from counting twice, so
                // ToggleInteractible runs only the first time an object is gathered for an entry.
                // Because the loop does not stop after a match, one object can fill several
                // entries.
                if(!m_gatheredObjects[i].Contains(interactible))
                {
                    m_gatheredObjects[i].Add(interactible);
                    interactible.ToggleInteractible();
                }                
            }
        }

        //Validate waypoint with gathered objects
        if(CheckForWaypointValidation())
        {
            // Here reaching at least the amount is enough. For example, with entries needing 2 and
            // 1, three distinct matching objects validate the waypoint.
            ValidateWaypoint(true);
        }
    }

    public void SetMission(MissionWaypoint mission)
    {
        m_myMission = mission;
    }

    public void ToggleWaypoint(bool toggle)
    {
        gameObject.SetActive(toggle);

        if(!m_expectObjects)
        {
            return;
        }

        //Toggle objects to show
        ToggleHighlighOfExpectedObjects(toggle);
    }

    /// <summary>
    /// Turn off waypoint and notify parent mission about the waypoint event.
    /// </summary>
    /// <param name="validate"></param>
    public void ValidateWaypoint(bool validate)
    {
        // The sound plays only on a successful validation; every step after it runs for either
        // result.
        if (validate && m_soundPack != null)
            UnibusEvent.Unibus.Dispatch("PlaySound", new SoundData(m_soundPack));

        //If it is a waypoint object, notify the object the event.
        if(m_parentInteractible != null)
        {
            UnibusEvent.Unibus.Dispatch<Interactible>("Waypoint", m_parentInteractible);
        }

        // The waypoint is hidden before the mission is told, so a waypoint the mission shows
        // again, such as a failed first one, stays visible.
        ToggleWaypoint(false);

        // When a mission ends it sets this to null, so a waypoint with no mission only hides
        // itself.
        if(m_myMission != null)
        {
            m_myMission.OnWaypoint(validate);
        }        
    }

    bool CheckForWaypointValidation()
    {
        for (int i = 0; i < m_expectedObjectInfo.Length; i++)
        {
            if (m_gatheredObjects[i].Count < m_expectedObjectInfo[i].Amount)
            {
                return false;
            }
        }
        return true;
    }

    //Some missions require interactibles to show up
    void ToggleHighlighOfExpectedObjects(bool toggle)
    {
        if(toggle)
        {            
            for (int i = 0; i < m_expectedObjectInfo.Length; i++)
            {
                // The scene is rescanned each time the waypoint is shown, so interactibles that
                // appeared since the last show are included.
                m_trackedInteractible[i] = GetTrackedInteractibleInScene(i);
                ToggleInteractibleHighlight(m_trackedInteractible[i], toggle);
            }
        }
        else if(m_trackedInteractible!= null)
        {
            // Hiding reuses the lists from the last show and does not rescan the scene.
            for (int i = 0; i < m_trackedInteractible.Length; i++)
            {
                ToggleInteractibleHighlight(m_trackedInteractible[i], false);
            }
        }
    }

    void ToggleInteractibleHighlight(List<Interactible> interactible, bool toggle)
    {
        for (int i = 0; i < interactible.Count; i++)
        {
            interactible[i].ToggleHighlight(toggle);
        }
    }

    //Indexing based on expected objects array
    List<Interactible> GetTrackedInteractibleInScene(int index)
    {
        Interactible[] interactiblesInScene = FindObjectsOfType<Interactible>();

        List<Interactible> interactibles = new List<Interactible>();
        for (int i = 0; i < interactiblesInScene.Length; i++)
        {
            // The subcategory must match exactly here, unlike the trigger check, where an empty
            // expected subcategory accepts any subcategory.
            if (interactiblesInScene[i].Info.Category == m_expectedObjectInfo[index].Category && interactiblesInScene[i].Info.SubCategory == m_expectedObjectInfo[index].SubCategory)
            {
                interactibles.Add(interactiblesInScene[i]);
            }
        }
        return interactibles;
    }

    //Get text for Mission Tracker UI
    public string GetObjective(int index)
    {
        // The same index selects both the mission's objective text and this waypoint's expected
        // entry, because MissionWaypoint.GetObjective passes its own index through.
        return m_myMission.Objectives[index] + " " + m_gatheredObjects[index].Count + "/" + m_expectedObjectInfo[index].Amount;
    }
}
