using UnityEngine;

/// <summary>
/// Keeps this transform upright under the turning bird: it follows the bird's heading but never
/// its pitch or roll.
/// </summary>
public class LockUpVector : MonoBehaviour
{
    private void LateUpdate()
    {
        Vector3 forward = transform.parent != null ? transform.parent.forward : transform.forward;
        forward.y = 0;
        // Looking straight up or down has no heading, so the last rotation is kept.
        if (forward.sqrMagnitude > 0.0001f)
        {
            transform.rotation = Quaternion.LookRotation(forward);
        }
    }
}
