/*
 * Applies the bird's drag and braking forces each physics step, choosing a ground set or an air
 * set from the Bird's grounded flag. On the ground, one force along the forward axis opposes
 * motion. In the air, lateral and vertical drag oppose the sideways and up-down parts of the
 * velocity, and air resistance pushes against the nose. Braking is added while the bird brakes.
 * The front surface used for air resistance is computed once in Awake from the two constants.
 */
using UnityEngine;

public class DragMovement : MonoBehaviour
{
    [SerializeField] private Bird m_bird;

    [SerializeField] private AnimationCurve m_brakeForceCurve;

    [Header("Ground Drag")]
    [SerializeField, Range(0f, 500f)] private float m_groundDragForce = 20.0f;

    [Header("Air Drag")]
    [SerializeField, Range(0f, 500f)] private float m_lateralDragForce = 20.0f;
    [SerializeField, Range(0f, 500f)] private float m_verticalDragForce = 20.0f;

    [Header("Braking")]
    [SerializeField, Range(0f, 100f)] private float m_brakeForce = 12.0f;

    private float m_bodyFrontSurface;
    [Header("Air Resistance")]
    private const float m_birdWidht = 0.3f;
    private const float m_birdHeight = 0.3f;

    private void Awake()
    {
        m_bodyFrontSurface = Utils.GetRectangleSurface(m_birdWidht, m_birdHeight);
    }

    private void FixedUpdate()
    {
        if (m_bird.IsOnGround)
        {
            ApplyGroundDrag();
            return;
        }
        else
        {
            ApplyInAirLateralDrag();
            ApplyAirResistance();
            ApplyInAirVerticalDrag();

            if (m_bird.IsBraking)
                ApplyBrakeForce();
        }
    }

    private void ApplyInAirLateralDrag()
    {
        float lateralDragDirection;
        float angleToRight = Vector3.Angle(m_bird.Rigidbody.velocity, m_bird.Transform.right);
        float angleToLeft = Vector3.Angle(m_bird.Rigidbody.velocity, -m_bird.Transform.right);
        // A larger angle to the right axis means the velocity leans left, so the force goes toward
        // +right. Either way, it opposes the sideways motion.
        if (angleToRight > angleToLeft)
            lateralDragDirection = 1;
        else
            lateralDragDirection = -1;

        // Drag scales with speed against the in-air terminal velocity, clamped to 0..1. At Speed
        // 10 and terminal 20 the ratio is 0.5, giving 20 * 0.5 = 10 of acceleration.
        float speedRatio = Mathf.Clamp01(m_bird.Speed / m_bird.ThrustForces.TerminalInAirVelocity);
        Utils.ApplyForce(m_bird.Transform.right, m_lateralDragForce * lateralDragDirection * speedRatio, ForceMode.Acceleration, m_bird.Rigidbody);
    }

    private void ApplyAirResistance()
    {
        float airResistanceForce = Utils.GetAirResistance(0.03f, m_bodyFrontSurface, m_bird.Speed);
        Utils.ApplyForce(-m_bird.Transform.forward, airResistanceForce, ForceMode.Acceleration, m_bird.Rigidbody);
    }

    private void ApplyInAirVerticalDrag()
    {
        float verticalDragDirection;
        float angleToUp = Vector3.Angle(m_bird.Rigidbody.velocity, m_bird.Transform.up);
        float angleToDown = Vector3.Angle(m_bird.Rigidbody.velocity, -m_bird.Transform.up);
        if (angleToUp > angleToDown)
            verticalDragDirection = 1;
        else
            verticalDragDirection = -1;
        
        float dragForce = m_bird.GetSpeedRatio() * m_verticalDragForce;

        float drag = dragForce * verticalDragDirection;
        Utils.ApplyForce(m_bird.Transform.up, drag, ForceMode.Acceleration, m_bird.Rigidbody);
    }


    private void ApplyGroundDrag()
    {
        float angle = Vector3.Angle(m_bird.Rigidbody.velocity, m_bird.Transform.forward);
        float sign = 0;
        // A velocity within 90 degrees of forward gives sign 1, so the force along -forward points
        // backward. Moving backward flips it to point forward.
        if (angle < 90.0f)
            sign = 1;
        else
            sign = -1;

        // The speed along the bird's forward axis feeds the ratio, whichever way the bird faces.
        float speedRatio = Mathf.Clamp01(Mathf.Abs(m_bird.Transform.InverseTransformDirection(m_bird.Rigidbody.velocity).z) / m_bird.ThrustForces.TerminalGroundVelocity);
        Utils.ApplyForce(-m_bird.Transform.forward, m_groundDragForce * speedRatio * sign, ForceMode.Acceleration, m_bird.Rigidbody, false, true, 0.5f);
    }

    private void ApplyBrakeForce()
    {
        // Stops at a zero or negative speed ratio. Above 0.02 the brake pushes along -forward as
        // it is; at or below 0.02 it uses the flattened -forward instead.
        if (m_bird.GetSpeedRatio() <= 0.0f) return;

        Vector3 direction = m_bird.GetSpeedRatio() > 0.02f ? -m_bird.Transform.forward : -m_bird.Transform.forward.Flatten();

        float curveSpeedRatioOfBrake = m_brakeForceCurve.Evaluate(m_bird.GetSpeedRatio());

        float multipliedBrakeForce = curveSpeedRatioOfBrake * m_brakeForce;

        // The curve output times m_brakeForce is scaled by the step time and applied as a direct
        // velocity change. The speed it removes per step is therefore independent of the bird's
        // mass.
        Utils.ApplyForce(direction, multipliedBrakeForce * Time.deltaTime, ForceMode.VelocityChange, m_bird.Rigidbody);
    }
}
