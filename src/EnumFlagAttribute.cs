using UnityEngine;

/// <summary>
/// Marks an enum field as a bit set, edited as flags in the inspector.
/// </summary>
public class EnumFlagAttribute : PropertyAttribute
{
}
