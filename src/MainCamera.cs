/*
 * Exposes a Camera; if none is assigned, Awake takes the Camera on this same object.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour
{
    [SerializeField] private Camera m_camera;

    public Camera Camera => m_camera;

    private void Awake()
    {
        if (m_camera == null)
        {
            m_camera = GetComponent<Camera>();
        }
    }
}
