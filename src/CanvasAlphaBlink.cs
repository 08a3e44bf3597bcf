using UnityEngine;

/// <summary>
/// Blinks the alpha of its canvas group between m_minAlpha and 1 while enabled.
/// </summary>
public class CanvasAlphaBlink : MonoBehaviour
{
	[SerializeField, Range(0, 1)] private float m_minAlpha = 0.2f;
	[SerializeField, Range(0.1f, 10)] private float m_speed = 2;

	private CanvasGroup m_canvasGroup;

	private void Awake()
	{
		m_canvasGroup = GetComponent<CanvasGroup>();
	}

	private void Update()
	{
		// The sine goes from -1 to 1, turned into 0 to 1 for the lerp.
		float blink = (Mathf.Sin(Time.time * m_speed * Mathf.PI) + 1) * 0.5f;
		m_canvasGroup.alpha = Mathf.Lerp(m_minAlpha, 1, blink);
	}
}
