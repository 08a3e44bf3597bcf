/*
 * Counters gravity each frame with a lift force, adds an extra downward force, and pauses lift for
 * a short delay after HitEnvironment is set. While braking below a speed-ratio threshold,
 * Rigidbody gravity is switched off.
 */
using UnityEngine;

public class LiftForce : MonoBehaviour
{
    [SerializeField] private Bird m_bird;
    [SerializeField, Range(0.0f, 1.0f)] private float m_toggleGravitySpeedRatio = 0.1f;

    [SerializeField, Range(0.0f, 1.0f), Tooltip("Time that the lift force will be disabled after a big collision")] 
    private float m_delayLiftForceAfterHit = 0.5f;

    private bool m_hitEnvironment;
    private float m_afterHitTimer;

    public bool HitEnvironment { get => m_hitEnvironment; set => m_hitEnvironment = value; }

    void Update()
    {
        if (m_bird.IsOnGround && !m_bird.Rigidbody.useGravity)
        {
            m_bird.Rigidbody.useGravity = true;
            // Returning here skips lift and extra gravity for the frame in which gravity had to be
            // turned back on.
            return;
        }

        if (!m_hitEnvironment)
            ApplyLiftForce();
        else
        {
            m_afterHitTimer += Time.deltaTime;
            // With the default delay of 0.5, lift stays off for about half a second of frames
            // before the flag clears.
            if (m_afterHitTimer >= m_delayLiftForceAfterHit)
            {
                m_afterHitTimer = 0.0f;
                m_hitEnvironment = false;
            }
        }

        ApplyExtraGravity();

        if (m_bird.IsBraking && !IsFlyingAtDecentSpeed())
            m_bird.Rigidbody.useGravity = false;
        else
        {
            m_bird.Rigidbody.useGravity = true;
        }
    }

    private void ApplyLiftForce()
    {
        if (m_bird.GetSpeedRatio() >= 1.0f) return;

        // Lift points straight up while the nose is above the horizon and along the bird's own up
        // otherwise. It stops once the speed ratio reaches 1.
        Vector3 direction = Vector3.Dot(Vector3.up, m_bird.Transform.forward) > 0.0f ? Vector3.up : m_bird.Transform.up;
        Utils.ApplyForce(direction, m_bird.Rigidbody.mass * 9.81f, ForceMode.Acceleration, m_bird.Rigidbody, true, false);
    }

    private void ApplyExtraGravity(float multiplier = 1.0f)
    {
        Utils.ApplyForce(-Vector3.up, m_bird.Rigidbody.mass * 9.81f * multiplier, ForceMode.Acceleration, m_bird.Rigidbody, false);
    }

    private bool IsFlyingAtDecentSpeed()
    {
        return m_bird.GetSpeedRatio() >= m_toggleGravitySpeedRatio;
    }
}
