using System.Collections;
using Cinemachine;
using UnityEngine;

/// <summary>
/// Follows the player from behind and above, further back while flying, and shakes the main
/// camera, which sits under this object.
/// </summary>
public class CameraController : MonoBehaviour
{
    [SerializeField] private MainCamera m_mainCamera;
    [SerializeField] private CinemachineStateDrivenCamera m_stateDrivenCamera;

    [Header("Follow")]
    [SerializeField] private Vector3 m_groundOffset = new Vector3(0, 2, -5);
    [SerializeField] private Vector3 m_airOffset = new Vector3(0, 3, -9);
    [SerializeField, Range(0, 50)] private float m_followSpeed = 8;

    [Header("Shake")]
    [SerializeField, Range(0, 1)] private float m_shakeScale = 0.02f;

    private Transform m_target;
    private Vector3 m_heading = Vector3.forward;
    private bool m_isFlying;
    private Vector3 m_cameraRestPosition;
    private Coroutine m_shakeCoroutine;

    public MainCamera MainCamera => m_mainCamera;
    public CinemachineStateDrivenCamera StateDrivenCamera => m_stateDrivenCamera;

    public void Init()
    {
        m_target = GameManager.Instance.Player.Transform;
        m_cameraRestPosition = m_mainCamera.transform.localPosition;
        // Placed at once so the camera forward is already behind the player on the first frame.
        Follow(1);
    }

    public void OnTakeOff()
    {
        m_isFlying = true;
    }

    public void OnLand()
    {
        m_isFlying = false;
    }

    public void StartCameraShake(CameraShakeData data)
    {
        // A new shake replaces the running one; both start from the same rest position.
        if (m_shakeCoroutine != null)
        {
            StopCoroutine(m_shakeCoroutine);
        }
        m_shakeCoroutine = StartCoroutine(Shake(data));
    }

    private void LateUpdate()
    {
        if (m_target == null) return;
        Follow(m_followSpeed * Time.deltaTime);
    }

    private void Follow(float blend)
    {
        // The heading is the player's forward on the horizontal plane; pointing straight up or
        // down keeps the last one.
        Vector3 forward = m_target.forward;
        forward.y = 0;
        if (forward.sqrMagnitude > 0.0001f)
        {
            m_heading = forward.normalized;
        }

        Vector3 targetPosition = m_target.position;
        Vector3 desired = targetPosition + Quaternion.LookRotation(m_heading) * (m_isFlying ? m_airOffset : m_groundOffset);
        transform.position = Vector3.Lerp(transform.position, desired, blend);
        transform.rotation = Quaternion.LookRotation(targetPosition - transform.position);
    }

    private IEnumerator Shake(CameraShakeData data)
    {
        Transform cameraTransform = m_mainCamera.transform;
        float timer = 0;
        float nextMove = 0;
        while (timer < data.Duration)
        {
            if (timer >= nextMove)
            {
                Vector3 direction = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0);
                cameraTransform.localPosition = m_cameraRestPosition + direction * (data.Amplitude * m_shakeScale);
                nextMove += data.Interval;
            }
            timer += Time.deltaTime;
            yield return null;
        }
        cameraTransform.localPosition = m_cameraRestPosition;
        m_shakeCoroutine = null;
    }
}
