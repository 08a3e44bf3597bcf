/*
 * Decides each frame whether the bird stands on landable ground by casting a ray from its
 * position, and switches the Bird between landed and airborne through OnLand and OnTakeOff. While
 * grounded and given vertical input, two forward rays look for a low obstacle. A hit near the feet
 * with a clear ray above triggers a small upward impulse and locks the vertical stick. Init must
 * run before the first Update, since both ray checks read the layer manager it caches.
 */
using NaughtyAttributes;
using UnityEngine;

public class GroundDetector : MonoBehaviour
{
    [Header("Ground Detectors")]
    [SerializeField] private Bird m_bird;
    [SerializeField, ReadOnly] private bool m_isOnGround;
    private Vector3 m_groundNormal = Vector3.zero;
    [SerializeField, Range(0f, 90f)] private float m_maxLandingSlopeAngle = 60.0f;
    [SerializeField, Range(0f, 1f)] private float m_landingSpeedTreshold = 0.4f;
    [SerializeField] private RaycastProperties m_raycastInfo;

    [Header("Front Detectors")]
    [SerializeField] private RaycastProperties m_frontBottomRayInfo;
    [SerializeField] private RaycastProperties m_frontTopRayInfo;
    [SerializeField, Range(0f, 1f)] private float m_jumpForce = 0.4f;

    private float m_cameraLockDelay;
    private float m_walkTimer;
    private float m_cameraLockTimer;
    private bool m_isOnGroundLayer;
    private LayerManager m_layerManager;
    /// <summary>
    /// True for the frame after an automatic step-up impulse. The next Update clears it instead of
    /// probing again, so one detection gives one impulse.
    /// </summary>
    private bool m_appliedAutomaticThrustForce;

    [System.Serializable]
    private struct RaycastProperties
    {
        public Vector3 LocalOrigin;
        public Vector3 Direction;
        public float Magnitude;
    }

    public bool IsOnGround { get { return m_isOnGround; } }

    public Vector3 GroundNormal { get => m_groundNormal; }

    public void Init()
    {
        m_layerManager = m_bird.GameManager.LayerManager;
        m_cameraLockDelay = m_bird.CameraController.StateDrivenCamera.m_DefaultBlend.m_Time;
    }

    private void Update()
    {
        DetectGround(m_raycastInfo);

        if (m_bird.IsOnGround && !m_appliedAutomaticThrustForce && m_bird.VerticalMovement != 0.0f)
            DetectFront(m_frontBottomRayInfo, m_frontTopRayInfo);
        else if (m_appliedAutomaticThrustForce)
            m_appliedAutomaticThrustForce = false;
    }

    private void DetectGround(RaycastProperties raycastInfo)
    {
        Vector3 rayStartOrigin = m_bird.Transform.position + raycastInfo.LocalOrigin;
        if (Utils.ShootRaycast(rayStartOrigin, raycastInfo.Direction, out RaycastHit hitInfo, raycastInfo.Magnitude, m_layerManager.Landable, true, true))
        {
            m_groundNormal = hitInfo.normal;

            // Landing needs all three conditions: a speed ratio below the threshold, a surface
            // within the maximum slope from world up, and not being grounded already. A fast hit
            // still updates the normal but keeps the bird airborne, and since the ray hit, no
            // take-off fires either.
            if (m_bird.GetSpeedRatio() < m_landingSpeedTreshold && Vector3.Angle(hitInfo.normal, Vector3.up) <= m_maxLandingSlopeAngle && !m_isOnGround)
                OnLand(hitInfo);
        }
        else if (m_isOnGround)
            OnTakeOff();
    }
    private void DetectFront(RaycastProperties bottomRaycastInfo, RaycastProperties topRaycastInfo)
    {
        Vector3 rayBottomStartOrigin = m_bird.Transform.position + bottomRaycastInfo.LocalOrigin;
        if (Utils.ShootRaycast(rayBottomStartOrigin, m_bird.Transform.forward * bottomRaycastInfo.Magnitude, out RaycastHit hitInfo, bottomRaycastInfo.Magnitude, m_layerManager.Landable, true, true))
        {
            Vector3 rayTopStartOrigin = m_bird.Transform.position + topRaycastInfo.LocalOrigin;
            if (Utils.ShootRaycast(rayTopStartOrigin, m_bird.Transform.forward * topRaycastInfo.Magnitude, out RaycastHit topHitInfo, topRaycastInfo.Magnitude, m_layerManager.Landable, true, true))
            {
                // Both rays hit, so the obstacle is taller than the top ray and no step-up is
                // applied.
                return;
            }

            m_bird.ThrustForces.ApplyUpForce(m_jumpForce);
            m_bird.InputManager.LockLeftStickVerticalAxis();
            m_appliedAutomaticThrustForce = true;
        }
    }

    private void OnLand(RaycastHit hitInfo)
    {
        m_bird.OnLand();

        m_cameraLockTimer = m_cameraLockDelay;

        // Landing on a moving object parents the bird to it so it is carried along; OnTakeOff
        // clears the parent.
        if (Utils.CompareLayers(hitInfo.collider.gameObject.layer, m_layerManager.MovingObjects))
            m_bird.transform.SetParent(hitInfo.transform);

        if (Utils.CompareLayers(hitInfo.collider.gameObject.layer, m_layerManager.Ground))
            m_isOnGroundLayer = true;

        m_isOnGround = true;
    }
    private void OnTakeOff()
    {
        m_isOnGroundLayer = false;
        m_bird.OnTakeOff();
        m_cameraLockTimer = 0.0f;
        m_bird.transform.SetParent(null);

        m_isOnGround = false;
    }
}
