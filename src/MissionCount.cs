/*
 * Counts qualifying interactibles for each tracked object entry and succeeds once every entry's
 * count reaches its amount. On start it subscribes to mission notifications, builds one counted
 * list per entry, highlights matching interactibles found in the scene, activates its children,
 * then runs the base start and starts any timer. Each notification is checked against every
 * unfinished entry by category, note and subcategory, added once, and followed by a sound and an
 * objectives refresh. Ending unsubscribes, removes the highlights and deactivates the children.
 */
using NaughtyAttributes;
using System.Collections.Generic;
using UnityEngine;



public class MissionCount : Mission
{
    [SerializeField]
    SoundPack m_soundPack;

    [SerializeField]
    protected ObjectInfo[] m_trackedObjectsInfo;

    [SerializeField]
    int m_objectiveOffset;

    /// <summary>
    /// Both arrays run parallel to m_trackedObjectsInfo and are built in OnMissionStart, where the
    /// subscription is also made, so notifications only arrive after the lists exist.
    /// </summary>
    protected List<Interactible>[] m_countedObjects;
    protected List<Interactible>[] m_trackedInteractible;

    public override void OnMissionStart(MissionSystem missionSystem)
    {
        UnibusEvent.Unibus.Subscribe<Interactible>("MissionNotification", OnMissionNotification);

        m_countedObjects = new List<Interactible>[m_trackedObjectsInfo.Length];

        for (int i=0;i<m_countedObjects.Length;i++)
        {
            m_countedObjects[i] = new List<Interactible>(3);
        }       

        m_trackedInteractible = new List<Interactible>[m_trackedObjectsInfo.Length];

        for (int i=0;i< m_trackedObjectsInfo.Length;i++)
        {
            m_trackedInteractible[i] = GetTrackedInteractibleInScene(i);
            ToggleInteractibleHighlight(m_trackedInteractible[i], true);
        }

        //Turn on gameobejct
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }

        base.OnMissionStart(missionSystem);
        // A count mission's time limit runs from its start.
        if (m_hasTimeLimit)
        {
            m_timer = m_timeLimit;
            UnibusEvent.Unibus.Dispatch("StartTimer", m_timeLimit);
        }
        UnibusEvent.Unibus.Dispatch<Mission>("MissionObjectives", this);
    }

    void OnMissionNotification(Interactible interactible)
    {
        for(int i =0; i<m_trackedObjectsInfo.Length;i++)
        {
            if(ObjectiveSucceeded(i))
            {
                continue;
            }
            // The loop does not stop after a match, so one interactible can count toward several
            // entries if it matches each of them.
            if(interactible.Info.Category != m_trackedObjectsInfo[i].Category)
            {
                continue;
            }
            if(m_countedObjects[i].Contains(interactible))
            {
                continue;
            }

            //New interactible is added!! Process the rest.
            if(interactible.Info.Note != string.Empty && interactible.Info.Note != m_trackedObjectsInfo[i].Note)
            {                
                // An interactible that carries a note counts only for entries with the same note;
                // one with an empty note passes this check.
                continue;
            }            

            // An entry with no subcategory accepts any subcategory in its category. For example,
            // an entry with category A, no subcategory and an amount of 2 is filled by two
            // distinct category-A interactibles, and a repeat notification for either one is
            // skipped by the Contains check.
            if(string.IsNullOrEmpty(m_trackedObjectsInfo[i].SubCategory) || interactible.Info.SubCategory == m_trackedObjectsInfo[i].SubCategory)
            {
                m_countedObjects[i].Add(interactible);

                if(m_soundPack != null)
                    UnibusEvent.Unibus.Dispatch("PlaySound", new SoundData(m_soundPack));

                UnibusEvent.Unibus.Dispatch<Mission>("MissionObjectives", this);
            }            
        }

        //Check if mission is succeeded
        if (CheckForMissionSuccess())
        {
            // Success is checked after every notification, including one that matched no entry.
            EndMission(Status.SUCCEEDED);
        }
    }

    bool CheckForMissionSuccess()
    {
        for (int i = 0; i < m_trackedObjectsInfo.Length; i++)
        {
            if(!ObjectiveSucceeded(i))
            {
                return false;
            }
        }
        return true;
    }

    bool ObjectiveSucceeded(int index)
    {
        // The test is equality, and a finished entry is skipped in OnMissionNotification, so its
        // count stops at the amount. An entry with an amount of 0 counts as done from the start.
        if (m_countedObjects[index].Count == m_trackedObjectsInfo[index].Amount)
        {
            return true;
        }
        return false;
    }

    public override void EndMission(Status status)
    {
        // The base call runs the success handling first, so rewards and saves happen before the
        // subscription is dropped.
        base.EndMission(status);

        UnibusEvent.Unibus.Unsubscribe<Interactible>("MissionNotification", OnMissionNotification);

        for (int i = 0; i < m_trackedInteractible.Length; i++)
        {
            ToggleInteractibleHighlight(m_trackedInteractible[i], false);
        }

        for(int i =0;i<transform.childCount;i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    void ToggleInteractibleHighlight(List<Interactible> interactible, bool toggle)
    {
        for(int i =0; i<interactible.Count;i++)
        {
            interactible[i].ToggleHighlight(toggle);
        }
    }

    List<Interactible> GetTrackedInteractibleInScene(int index)
    {
        // Here the subcategory must match exactly, unlike in notification counting, so an entry
        // with an empty subcategory highlights only interactibles whose subcategory equals it.
        Interactible[] interactiblesInScene = FindObjectsOfType<Interactible>();

        List<Interactible> interactibles = new List<Interactible>();
        for(int i =0; i< interactiblesInScene.Length;i++)
        {
            if(interactiblesInScene[i].Info.Category == m_trackedObjectsInfo[index].Category && interactiblesInScene[i].Info.SubCategory == m_trackedObjectsInfo[index].SubCategory)
            {
                interactibles.Add(interactiblesInScene[i]);                
            }
        }
        return interactibles;
    }

    public override string GetObjective(int index)
    {
        // With an offset of 2, objectives 0 and 1 are plain text, objective 2 reports entry 0 and
        // objective 3 reports entry 1.
        if (m_objectiveOffset > 0)
        {
            // Lines before the offset are plain text without a count.
            if(index < m_objectiveOffset)
            {
                return m_objectives[index];
            }

            return m_objectives[index] + " " + m_countedObjects[index - m_objectiveOffset].Count + "/" + m_trackedObjectsInfo[index - m_objectiveOffset].Amount; 
        }
        return m_objectives[index] + " " + m_countedObjects[index].Count + "/" + m_trackedObjectsInfo[index].Amount;
    }
}
