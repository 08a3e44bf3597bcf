/*
 * Cigarette whose visible part shrinks while it is used. Starting usage lights the tip through
 * material emission. Each usage call adds elapsed time and turns the remaining fraction of the
 * lifetime into a ratio from 1 to 0, and that ratio drives the mesh. Stopping usage dims the tip,
 * plays smoke, starts a post-process scaled by how much was consumed and sends a mission
 * notification. This repeats on every stop until the cigarette is fully consumed, when it becomes
 * solved.
 */
using UnityEngine;
using DG.Tweening;
using NaughtyAttributes;
using UnibusEvent;

public class Cigarette : Interactible
{
    #region Inspector values
    [SerializeField]
    private Transform m_smokablePart;
    [SerializeField]
    private Transform m_tip;
    [SerializeField]
    private MeshRenderer m_tipMesh;
    [SerializeField]
    private ParticleSystem m_particleSystem;

    [SerializeField]
    private bool m_scaleYAxis;
    [SerializeField, ShowIf("m_scaleYAxis")]
    private float m_limitYScale;

    [SerializeField]
    private bool m_scaleZAxis;
    [SerializeField, ShowIf("m_scaleZAxis")]
    private float m_limitZScale;

    [SerializeField]
    private bool m_randomYRotation;

    [Header("Post process")]
    [SerializeField]
    private PostProcessEffect m_postProcess;
    #endregion
    #region Private Values
    private float m_initialYScale;
    private float m_initialZScale;
    private float m_initialZPosition;
    private float m_initialTipZPosition;

    private float m_consumedTime;
    /// <summary>
    /// Remaining fraction, 1 when whole and 0 when fully smoked; it is set to 1 in Awake.
    /// </summary>
    [SerializeField, ProgressBar("Consumption", 1f, ProgressBarColor.Blue)]
    private float m_consumptionRatio;
    #endregion

    [Header("Smoking")]
    [SerializeField]
    private float m_lifetime = 10f;

    [SerializeField]
    private Color m_tipLightenColor = Color.red;

    [SerializeField]
    private float m_smokeAbleMinZPos = 0.02f;

    [SerializeField]
    private float m_TipMinZPos = 0.02f;

    #region MonoBehaviour API

    protected override void Awake()
    {
        base.Awake();

        // The starting scale and positions are the ratio-1 ends of every lerp in AdaptVisualMesh,
        // so they must be read before any usage changes them.
        m_initialYScale = m_smokablePart.localScale.y;
        m_initialZScale = m_smokablePart.localScale.z;
        m_initialZPosition = m_smokablePart.localPosition.z;
        m_initialTipZPosition = m_tip.localPosition.z;
        m_consumptionRatio = 1f;
        if (m_randomYRotation)
        {
            m_transform.localEulerAngles = m_transform.localEulerAngles.SetY(Random.Range(0f, 360f));
        }
    }
    #endregion

    #region Pickup/pullback/usage
    public override void OnStartUsage()
    {
        base.OnStartUsage();

        m_tipMesh.material.EnableKeyword("_EMISSION");
        m_tipMesh.material.SetColor("_EmissionColor", m_tipLightenColor);
    }

    public override void OnUsage()
    {
        // A fully smoked cigarette no longer consumes time or changes its mesh.
        if (m_isSolved)
            return;

        m_consumedTime += Time.deltaTime;
        // Example: with a lifetime of 10 and 4 seconds consumed, (10 − 4) / 10 = 0.6; past 10
        // seconds the value clamps to 0.
        m_consumptionRatio = Mathf.Clamp01((m_lifetime - m_consumedTime) / m_lifetime);
        AdaptVisualMesh(m_consumptionRatio);
    }

    public override void OnStopUsage()
    {
        base.OnStopUsage();

        // Emission is switched off before the solved check, so the tip stops glowing even after
        // the cigarette is finished.
        m_tipMesh.material.DisableKeyword("_EMISSION");

        if (m_isSolved)
            return;

        m_particleSystem.Play();

        if (m_postProcess != null)
            m_postProcess.StartPostProcess(1 - m_consumptionRatio);

        // Sent on every stop, including partial smokes and the stop that empties the cigarette.
        Unibus.Dispatch<Interactible>("MissionNotification", this);

        // Only the stop that finds the ratio at 0 marks it solved; after that, stops skip the
        // smoke, post-process and notification.
        if (m_consumptionRatio <= 0)
        {
            m_isSolved = true;
        }
    }
    #endregion

    #region Visual feedback
    /// <summary>
    /// Each value moves from its limit at ratio 0 to its initial value at ratio 1. With a Y limit
    /// of 0.2, an initial Y of 1 and a ratio of 0.5, the Y scale becomes 0.6. Scaling applies only
    /// to the axes enabled in the inspector, while the Z positions of the part and the tip always
    /// move.
    /// </summary>
    private void AdaptVisualMesh(float consumptionRatio)
    {
        Vector3 scale = m_smokablePart.localScale;

        if (m_scaleYAxis)
        {
            scale.y = Mathf.Lerp(m_limitYScale, m_initialYScale, consumptionRatio);
        }
        if (m_scaleZAxis)
        {
            scale.z = Mathf.Lerp(m_limitZScale, m_initialZScale, consumptionRatio);
        }
        m_smokablePart.localScale = scale;

        Vector3 smokablePartPosition = m_smokablePart.localPosition;
        smokablePartPosition.z = Mathf.Lerp(m_smokeAbleMinZPos, m_initialZPosition, consumptionRatio);
        m_smokablePart.localPosition = smokablePartPosition;

        Vector3 tipPosition = m_tip.localPosition;
        tipPosition.z = Mathf.Lerp(m_TipMinZPos, m_initialTipZPosition, consumptionRatio);
        m_tip.localPosition = tipPosition;
    }
    #endregion
}
