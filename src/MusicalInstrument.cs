/*
 * Plays a sound while the instrument is in use and wobbles its pitch between the two ends of
 * m_pitch. The wobble speed is reset on each start and drifts by a small random amount every 1 to
 * 1.5 seconds.
 */
using UnityEngine;

public class MusicalInstrument : Interactible
{

	#region Inspector values
	[SerializeField]
	private AudioSource m_audioSource;

	[SerializeField, NaughtyAttributes.MinMaxSlider(0f, 2f)]
	private Vector2 m_pitch = new Vector2(0.9f, 1.1f);

	[SerializeField, NaughtyAttributes.Slider(0f, 100f)]
	private float m_pitchVariationSpeed = 10f;

	[SerializeField, NaughtyAttributes.Slider(0f, 1f)]
	private float m_randomSpeedDelta = 0.005f;
	#endregion

	#region Private values
	private float m_randomTime = 0f;
	private float m_timer = 0f;
	#endregion

	public override void OnStartUsage()
	{
		base.OnStartUsage();

		m_audioSource.Play();

		// Overwrites the inspector value on every start, so drift from earlier uses is discarded.
		m_pitchVariationSpeed = 0.015f;
		m_randomTime = Random.Range(1f, 1.5f);
	}

	public override void OnUsage()
	{
		base.OnUsage();

		// The absolute sine gives a value between 0 and 1, so the pitch stays within the range.
		// With 0.9–1.1 and a sine of 0.5, the pitch is 1.0.
		m_audioSource.pitch = Mathf.Lerp(m_pitch.x, m_pitch.y, Mathf.Abs(Mathf.Sin(Time.time * m_pitchVariationSpeed * Mathf.Rad2Deg)));

		m_timer += Time.deltaTime;
		if(m_timer >= m_randomTime)
		{
			// Each nudge lies within ±m_randomSpeedDelta, so the speed drifts gradually rather
			// than jumping.
			m_pitchVariationSpeed += Random.Range(-m_randomSpeedDelta, m_randomSpeedDelta);
			m_timer = 0f;
		}

	}

	public override void OnStopUsage()
	{
		base.OnStopUsage();

		m_audioSource.Stop();
	}
}
