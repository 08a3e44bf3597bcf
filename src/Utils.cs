using UnityEngine;

public static class Utils
{
    private const float m_airDensity = 1.225f;

    #region Strings

    public static string UpperCaseFirst(string text)
    {
        if (string.IsNullOrEmpty(text)) return text;
        return char.ToUpper(text[0]) + text.Substring(1);
    }

    public static void OpenURL(string url)
    {
        Application.OpenURL(url);
    }

    #endregion

    #region GameObjects

    public static void SwapGameObjectState(GameObject first, GameObject second)
    {
        first.SetActive(!first.activeSelf);
        second.SetActive(!second.activeSelf);
    }

    public static void SetRandomMeshMaterial(Transform transform, Material[] materials)
    {
        transform.GetComponentInChildren<MeshRenderer>().material = materials[Random.Range(0, materials.Length)];
    }

    /// <summary>
    /// Disables then enables the collider so it is rebuilt from its current transform.
    /// </summary>
    public static void Refresh(this MeshCollider meshCollider)
    {
        meshCollider.enabled = false;
        meshCollider.enabled = true;
    }

    #endregion

    #region Vectors

    public static Vector3 Flatten(this Vector3 vector)
    {
        return new Vector3(vector.x, 0f, vector.z);
    }

    public static Vector3 SetX(this Vector3 vector, float x)
    {
        return new Vector3(x, vector.y, vector.z);
    }

    public static Vector3 SetY(this Vector3 vector, float y)
    {
        return new Vector3(vector.x, y, vector.z);
    }

    public static Vector3 SetZ(this Vector3 vector, float z)
    {
        return new Vector3(vector.x, vector.y, z);
    }

    #endregion

    #region Physics

    /// <summary>
    /// Adds direction * force by the given mode. The three optional arguments do not change the
    /// force.
    /// </summary>
    public static void ApplyForce(this Vector3 direction, float force, ForceMode forceMode, Rigidbody rigidbody,
        bool option1 = false, bool option2 = false, float option3 = 0f)
    {
        rigidbody.AddForce(direction * force, forceMode);
    }

    public static float GetRectangleSurface(float width, float height)
    {
        return width * height;
    }

    /// <summary>
    /// Drag equation: 0.5 * air density * speed² * drag coefficient * frontal surface.
    /// </summary>
    public static float GetAirResistance(float coefficient, float surface, float speed)
    {
        return 0.5f * m_airDensity * speed * speed * coefficient * surface;
    }

    /// <summary>
    /// Physics.Raycast on the mask; the two flags do not change the result.
    /// </summary>
    public static bool ShootRaycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, LayerMask mask,
        bool option1 = false, bool option2 = false)
    {
        return Physics.Raycast(origin, direction, out hit, distance, mask.value);
    }

    /// <summary>
    /// Raycasts down on the mask from 1000 units above the position: the hit point raised by
    /// yOffset, or the position unchanged when nothing is hit.
    /// </summary>
    public static Vector3 SnapToLayer(Vector3 position, float yOffset, LayerMask mask)
    {
        if (Physics.Raycast(position + Vector3.up * 1000f, -Vector3.up, out RaycastHit hit, 2000f, mask.value))
        {
            return hit.point + Vector3.up * yOffset;
        }
        return position;
    }

    /// <summary>
    /// Every Interactible whose position is within the radius is told of the explosion.
    /// </summary>
    public static void ApplyExplosionForce(float intensity, float radius, Vector3 position, float liftForce)
    {
        foreach (Interactible interactible in Object.FindObjectsOfType<Interactible>())
        {
            if ((interactible.transform.position - position).magnitude <= radius)
            {
                interactible.OnHitByExplosion(intensity, radius, position, liftForce);
            }
        }
    }

    #endregion

    #region Layers

    public static bool CompareLayers(int layer, LayerMask mask)
    {
        return (mask.value & (1 << layer)) != 0;
    }

    public static bool Contains(this LayerMask mask, int layer)
    {
        return CompareLayers(layer, mask);
    }

    #endregion
}
