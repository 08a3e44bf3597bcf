using UnityEngine;

/// <summary>
/// Gives the last awakened T as Instance; it reads as null when none exists or it was destroyed.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        Instance = this as T;
    }
}
