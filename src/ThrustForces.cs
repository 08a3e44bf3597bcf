/*
 * Drives the bird forward and upward each physics step, and tracks take-off progress as a value
 * that counts as taken off at 1. On the ground, stick input adds forward speed up to a cap. In the
 * air, a constant flattened thrust runs below terminal speed, and progress is forced to 1 after a
 * set time unless the bird brakes. Wing-flap presses give impulses that add 0.25 each, and holding
 * flap in the air adds continuous forces. Progress resets once the bird is grounded after
 * take-off.
 */
using UnityEngine;

public class ThrustForces : MonoBehaviour
{
    [SerializeField] private Bird m_bird;

    [Header("Velocity")]
    [SerializeField, Range(0f, 100f)] private float m_groundSpeed = 20.0f;
    [SerializeField, Range(0f, 100f)] private float m_terminalGroundVelocity = 1.5f;
    [SerializeField, Range(0f, 100f)] private float m_terminalInAirVelocity = 20;

    [Header("Forces")]
    [SerializeField, Range(0f, 10f)] private float m_constantThrustForce = 1.0f;
    [SerializeField, Range(0f, 10f)] private float m_takeOffForce = 1.2f;

    [Header("Wing Flap")]
    [SerializeField, Range(0f, 100f)] private float m_wingFlapForwardForce = 25.0f;
    [SerializeField, Range(0f, 100f)] private float m_wingFlapUpForce = 25.0f;
    private float m_currentTakeOffValue = 0.0f;
    private float m_takeOffImpulseTimer;
    private float m_takeOffImpulseInterval = 0.2f;

    [SerializeField] private float m_forceTakeOffTime = 1.5f;
    private float m_forceTakeOffTimer;

    public float TerminalGroundVelocity { get => m_terminalGroundVelocity; set => m_terminalGroundVelocity = value; }
    public float TerminalInAirVelocity { get => m_terminalInAirVelocity; set => m_terminalInAirVelocity = value; }

    public float CurrentTakeOffValue { get => m_currentTakeOffValue; }

    public bool TookOFF { get => m_currentTakeOffValue >= 1.0f; }

    private void FixedUpdate()
    {
        if (m_bird.IsOnGround)
        {
            ApplyVelocityFromInput(Mathf.Abs(m_bird.VerticalMovement), m_terminalGroundVelocity);
            // Both stick axes push forward by their magnitude, and each call checks the cap on its
            // own.
            ApplyVelocityFromInput(Mathf.Abs(m_bird.HorizontalMovement), m_terminalGroundVelocity);

            if (TookOFF)
                m_currentTakeOffValue = 0.0f;

            if (m_forceTakeOffTimer > 0.0f)
                m_forceTakeOffTimer = 0.0f;
        }
        else
        {
            ApplyConstantForwardThrust();

            // Braking returns early, skipping the forced take-off timer and all wing-flap handling
            // for this step.
            if (m_bird.Brake || m_bird.IsBraking)
                return;


            if (!TookOFF)
            {
                m_forceTakeOffTimer += Time.deltaTime;
                if (m_forceTakeOffTimer >= m_forceTakeOffTime)
                    m_currentTakeOffValue = 1.0f;
            }
        }

        if (!TookOFF && m_bird.WingFlapPressed && m_takeOffImpulseTimer <= 0.0f)
        {
            // Applies a force
            ApplyUpForce(m_takeOffForce);
            // With the impulse interval of 0.2 s, four presses spaced at least that far apart
            // bring progress from 0 to 1.
            m_currentTakeOffValue += 0.25f;
            m_takeOffImpulseTimer = m_takeOffImpulseInterval;
        }
        else if (!TookOFF && m_bird.IsWingFlapping && !m_bird.IsOnGround && m_takeOffImpulseTimer <= 0.0f)
        {
            WingFlapping();
            m_currentTakeOffValue += Time.deltaTime;
        }
        else if (m_bird.WingFlapReleased)
            m_bird.View.OnWingFlapReleased();
        else if (m_currentTakeOffValue > 0.0f && m_bird.IsOnGround)
            m_currentTakeOffValue -= Time.deltaTime;

        if (m_takeOffImpulseTimer > 0.0f)
            m_takeOffImpulseTimer -= Time.deltaTime;

        if (TookOFF && m_bird.IsWingFlapping && !m_bird.IsOnGround)
        {
            WingFlapping();
        }
    }

    public void ApplyVelocityFromInput(float input, float maxVelocity)
    {
        // Stops once horizontal speed reaches the cap or the bird leaves the ground. Input 1 with
        // ground speed 20 at a 0.02 s step adds 0.4 of velocity per call.
        if (m_bird.Rigidbody.velocity.Flatten().magnitude >= maxVelocity || !m_bird.IsOnGround) return;

        Utils.ApplyForce(m_bird.Transform.forward, input * m_groundSpeed * Time.deltaTime, ForceMode.VelocityChange, m_bird.Rigidbody, false, false, 0.5f);
    }

    private void ApplyConstantForwardThrust()
    {
        if (m_bird.Speed >= m_terminalInAirVelocity || m_bird.IsBraking)
            return;

        Utils.ApplyForce(m_bird.Transform.forward.Flatten(), m_constantThrustForce, ForceMode.Acceleration, m_bird.Rigidbody, false, false);
    }

    private void WingFlapping()
    {
        m_bird.View.OnWingFlapPressed();

        // Both flap forces shrink as speed nears terminal: at speed ratio 0.75 the forward force
        // is 25 * 0.25 = 6.25.
        float remainingSpeedRatio = 1.0f - m_bird.GetSpeedRatio();
        // Apply forward Force
        float forwardForce = m_wingFlapForwardForce * remainingSpeedRatio;
        Utils.ApplyForce(m_bird.Transform.forward, forwardForce, ForceMode.Acceleration, m_bird.Rigidbody, false, false);

        // Apply verticalForce
        Vector3 upDirection = Vector3.Dot(Vector3.up, m_bird.Transform.forward) > 0.0f ? Vector3.up : m_bird.Transform.up;
        float verticalForce = m_wingFlapUpForce * remainingSpeedRatio;
        Utils.ApplyForce(upDirection, verticalForce, ForceMode.Acceleration, m_bird.Rigidbody, false, false);
    }

    public void ApplyUpForce(float upForce)
    {
        // The ground detector also uses this impulse for its automatic step-up over low obstacles.
        Utils.ApplyForce(m_bird.Transform.up, upForce, ForceMode.Impulse, m_bird.Rigidbody, false, false);
        m_bird.View.OnWingFlapPressed();
    }
}
