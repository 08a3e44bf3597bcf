/*
 * Serializable achievement record with an event tag, a target count and a running count; it counts
 * as unlocked exactly when the running count equals the target.
 */
using System;
using UnityEngine;


[Serializable]
public class Achievement
{ 
    public string EventTag;
    public int UnlockCount;
    public int CurrentCount;
    public Notification NotificationData;

    public bool IsUnlocked
    {
        get { return CurrentCount == UnlockCount; }
    }

    public void IncreaseCurrentCount()
    {
        CurrentCount++;
    }
    
    [Serializable] 
    public struct Notification
    {
        public Sprite Icon;
        public string Text;
    }
}
