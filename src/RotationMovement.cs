/*
 * Turns the bird from stick input each physics step. On the ground it faces a camera-relative
 * direction and tilts its up toward the ground normal. In the air it edits local Euler angles for
 * pitch, yaw and roll, then writes them back. Init caches the main camera that the ground turn
 * needs. Update locks the vertical stick while the bird flaps on the ground, which also stops air
 * pitching while that lock holds.
 */
using NaughtyAttributes;
using UnityEngine;

public class RotationMovement : MonoBehaviour
{
    [SerializeField] private Bird m_bird;

    [Header("Yaw and Pitch Curves")]
    [SerializeField] private AnimationCurve m_yawSpeedCurve;
    [SerializeField] private AnimationCurve m_pitchSpeedCurve;
    [SerializeField, MinMaxSlider(0f, 90f)] private Vector2 m_pitchAngle = new Vector2(45f,85f);
    [SerializeField, Slider(0f, 200f)] private float m_airTurnSmoothingSpeed = 100.0f;

    [Header("Roll of")]
    [SerializeField, Range(0f, 100f)] private float m_maxAngleRollOf = 30.0f;
    [SerializeField, Range(0f, 500f)] private float m_rollOfSpeed = 50.0f;

    [Header("Grounded")]
    [SerializeField, Range(0f, 50f)] private float m_groundTurnSmoothingSpeed = 10.0f;

    private float m_currentAngleOfRoll;
    private float m_currentYawSpeed;
    private float m_currentPitchSpeed;
    private Camera m_camera;
    public Vector2 PitchAngle { get => m_pitchAngle; set => m_pitchAngle = value; }


    private void Start()
    {
        // Seeds the current speeds from each curve at zero input, so smoothing starts from the
        // idle value.
        m_currentYawSpeed = m_yawSpeedCurve.Evaluate(0.0f);
        m_currentPitchSpeed = m_pitchSpeedCurve.Evaluate(0.0f);
    }

    public void Init()
    {
        m_camera = m_bird.CameraController.MainCamera.Camera;
    }
    private void Update()
    {
        if (m_bird.IsWingFlapping && m_bird.IsOnGround)
        {
            m_bird.InputManager.LockLeftStickVerticalAxis();
        }
    }

    private void FixedUpdate()
    {
        if (m_bird.IsOnGround)
        {
            RotateFromInputAccordingToCamera(m_bird.HorizontalMovement, m_bird.VerticalMovement);
            AlignXRotationToGroundNormal();
        }
        else
        {
            Vector3 eulerAngle = m_bird.Transform.localEulerAngles;
            if (!m_bird.InputManager.LeftStickVerticalAxisLocked)
                ModifyXRotationFromInput(ref eulerAngle, m_bird.VerticalMovement);

            ModifyYRotationFromInput(ref eulerAngle, m_bird.HorizontalMovement);
            ModifyZRotationFromInput(ref eulerAngle, m_bird.HorizontalMovement);

            m_bird.Transform.localEulerAngles = eulerAngle;
        }
    }

    public void ResetRotation()
    {
        Vector3 eulerAngle = m_bird.Transform.localEulerAngles;
        eulerAngle.x = 0;
        eulerAngle.z = 0;
        m_bird.Transform.localEulerAngles = eulerAngle;
    }

    private void ModifyXRotationFromInput(ref Vector3 eulerAngle, float verticalAxis)
    {
        verticalAxis = Mathf.Clamp(verticalAxis, -1.0f, 1.0f);

        float targetPitchSpeed = m_pitchSpeedCurve.Evaluate(Mathf.Abs(verticalAxis));
        // Pitch speed eases toward the curve value at m_airTurnSmoothingSpeed per second, so a
        // sudden full stick does not pitch at full speed at once.
        m_currentPitchSpeed = Mathf.MoveTowards(m_currentPitchSpeed, targetPitchSpeed, m_airTurnSmoothingSpeed * Time.deltaTime);

        if (m_bird.InputManager.LeftStickVerticalAxisRaw != 0.0f)
        {
            // With the nose above the horizon, pitch is capped at m_pitchAngle.x, otherwise at .y.
            // For example, axis 0.5 on a nose-down bird with the default y of 85 targets 42.5
            // degrees. MoveTowardsAngle handles the 0..360 wrap of Euler angles.
            float maxPitchAngle = Vector3.Dot(m_bird.Transform.forward, Vector3.up) > 0.0f ? m_pitchAngle.x : m_pitchAngle.y;
            eulerAngle.x =
                Mathf.MoveTowardsAngle(eulerAngle.x, verticalAxis * maxPitchAngle, m_currentPitchSpeed * Time.deltaTime);
        }
    }

    private void ModifyYRotationFromInput(ref Vector3 eulerAngle, float horizontalAxis)
    {
        horizontalAxis = Mathf.Clamp(horizontalAxis, -1.0f, 1.0f);

        float targetYawSpeed = m_yawSpeedCurve.Evaluate(Mathf.Abs(horizontalAxis));
        m_currentYawSpeed = Mathf.MoveTowards(m_currentYawSpeed, targetYawSpeed, m_airTurnSmoothingSpeed * Time.deltaTime);

        // Yaw changes by axis times the curve value, in degrees per second. Full right with a
        // curve value of 90 turns 1.8 degrees in a 0.02 s step.
        eulerAngle.y += horizontalAxis * targetYawSpeed * Time.deltaTime;
    }

    private void ModifyZRotationFromInput(ref Vector3 eulerAngle, float horizontalAxis)
    {
        horizontalAxis = Mathf.Clamp(horizontalAxis, -1.0f, 1.0f);

        // Roll banks opposite to the stick: full right with the default 30 targets -30 degrees,
        // reached at m_rollOfSpeed degrees per second.
        float targetRollAngle = -horizontalAxis * m_maxAngleRollOf;
        eulerAngle.z = Mathf.MoveTowardsAngle(eulerAngle.z, targetRollAngle, m_rollOfSpeed * Time.deltaTime);
    }

    public void RotateFromInputAccordingToCamera(float horizontal, float vertical)
    {
        Vector3 camForward = m_camera.transform.forward;
        camForward = camForward.normalized.Flatten();
        // Side is the flattened camera forward turned 90 degrees about Y to the right: forward
        // (0,0,1) gives (1,0,0).
        var side = new Vector3(camForward.z, 0, -camForward.x);
        var moveDirection = camForward * vertical * (m_bird.InputManager.InvertedVerticalAxis ? 1 : -1) + side * horizontal;

        // Turning waits for nonzero velocity and needs a nonzero direction, since LookRotation of
        // a zero vector has no defined facing.
        if (m_bird.Rigidbody.velocity.sqrMagnitude > 0f && moveDirection != Vector3.zero)
        {
            Quaternion targetRotation = Quaternion.LookRotation(moveDirection);
            m_bird.Transform.rotation = Quaternion.Slerp(m_bird.Rigidbody.rotation, targetRotation, m_groundTurnSmoothingSpeed * Time.deltaTime);
        }
    }

    private void AlignXRotationToGroundNormal()
    {
        // Rotating the current up onto the ground normal, then applying that on top of the current
        // rotation, keeps the heading while tilting the body to the slope.
        Quaternion targetRotation = (Quaternion.FromToRotation(m_bird.Transform.up, m_bird.GroundDetector.GroundNormal) * m_bird.Transform.rotation);
        m_bird.Transform.rotation = Quaternion.Slerp(m_bird.Transform.rotation, targetRotation, 10.0f * Time.deltaTime);
    }

    public void AlignForwardToVector(Vector3 vector)
    {
        Quaternion targetRotation = Quaternion.FromToRotation(m_bird.Transform.forward, vector) * m_bird.Transform.rotation;
        m_bird.Transform.rotation = Quaternion.Slerp(m_bird.Transform.rotation, targetRotation, 100.0f * Time.deltaTime);
    }
}
