/*
 * Persists progress flags and counters as PlayerPrefs integers through overloaded Save and Load
 * pairs, one pair for each kind of record. Each Load reads the exact key its matching Save writes.
 * A key that was never written reads as 0, the PlayerPrefs default, so it loads as false or as a
 * count of zero.
 */
using UnityEngine;

/// <summary>
/// Saves progress in PlayerPrefs ints. A mission's key is its name; the other kinds get a prefix so
/// they cannot collide with mission names.
/// </summary>
public class SavingManager : MonoBehaviour
{
    private const string m_achievementPrefix = "Achievement_";
    private const string m_accessoryPrefix = "Accessory_";
    private const string m_itemPrefix = "Item_";
    private const string m_finishMissionsKey = "Missions_Finished";

    #region Missions

    /// <summary>
    /// Only ever writes 1, so this method cannot mark a finished mission as unfinished again.
    /// </summary>
    public void Save(Mission mission)
    {
        PlayerPrefs.SetInt(mission.Name, 1);
    }

    public bool Load(Mission mission)
    {
        return LoadMission(mission.Name);
    }

    /// <summary>
    /// Takes a bare name so callers without a Mission object can query it; the key is the same one
    /// Save(Mission) writes.
    /// </summary>
    public bool LoadMission(string missionName)
    {
        return PlayerPrefs.GetInt(missionName) == 1;
    }

    public void SaveFinishMissions()
    {
        PlayerPrefs.SetInt(m_finishMissionsKey, 1);
    }

    public bool LoadFinishMissions()
    {
        return PlayerPrefs.GetInt(m_finishMissionsKey) == 1;
    }

    #endregion

    #region Achievements

    public void Save(Achievement achievement)
    {
        // Stores the running count rather than a flag, so a count of 3 saved here is read back by
        // Load as 3.
        PlayerPrefs.SetInt(m_achievementPrefix + achievement.EventTag, achievement.CurrentCount);
    }

    public int Load(Achievement achievement)
    {
        return PlayerPrefs.GetInt(m_achievementPrefix + achievement.EventTag);
    }

    #endregion

    #region Accessories

    public void Save(Accessory accessory)
    {
        // Unlike missions and items, this writes 0 while the accessory is locked, so a later save
        // can lock it again.
        PlayerPrefs.SetInt(m_accessoryPrefix + accessory.Name, accessory.IsUnlocked ? 1 : 0);
    }

    public bool Load(Accessory accessory)
    {
        return PlayerPrefs.GetInt(m_accessoryPrefix + accessory.Name) == 1;
    }

    #endregion

    #region Purchasable items

    public void Save(PurchasableItem item)
    {
        PlayerPrefs.SetInt(m_itemPrefix + item.ItemName, 1);
    }

    public bool Load(PurchasableItem item)
    {
        return PlayerPrefs.GetInt(m_itemPrefix + item.ItemName) == 1;
    }

    #endregion
}
