/*
 * Shows a strip of stations with a cursor that slides from the current station to the next on each
 * ChangeRadioStation event, cross-fading the two stations' colours. It hides the strip after a
 * period with no change. A counter advanced after each slide picks the stations by modulo, so the
 * cursor wraps to the first station after the last. A moving flag blocks new changes during a
 * slide and pauses both the hide timer and the idle bobbing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RadioStationsUI : MonoBehaviour
{
	[Header("Components")]
	[SerializeField] private GameObject m_container;
	[SerializeField] private RectTransform[] m_stationsRectTransform;
	[SerializeField] private Image[] m_stationsImage;
	[SerializeField] private RectTransform m_cursorRectTransform;
	[SerializeField] private AudioSource m_audioSource;
	private InputManager m_inputManager;

	private bool m_cursorIsMoving = false;
	private int m_currentStationCounter = 0;
	private RectTransform m_currentStationRectTransform;
	private RectTransform m_nextStationRectTransform;
	private float m_displayTimer;
	private float m_cursorInitialYPosition;

	[Header("Visual Tweaks")]
	[SerializeField, Range(1, 10)] private float m_displayDuration = 3;
	[SerializeField, Range(0.1f, 10)] private float m_animationDuration = 1;
	[SerializeField] private Color m_unselectedColor = Color.white;
	[SerializeField, Range(1, 10000)] private float m_cursorIdleAnimSpeed = 100;

	private int CurrentStationIndex
	{
		// The counter only grows; with 3 stations, a counter of 4 gives current 1 and next 2.
		get { return m_currentStationCounter % m_stationsRectTransform.Length; }
	}

	private int NextStationIndex
	{
		get { return (m_currentStationCounter+1) % m_stationsRectTransform.Length; }
	}

	public void Init(GameManager gameManager)
	{
		m_inputManager = gameManager.InputManager;

		m_container.SetActive(false);
		m_currentStationRectTransform = m_stationsRectTransform[CurrentStationIndex];
		m_nextStationRectTransform = m_stationsRectTransform[NextStationIndex];
		for (int i = 0; i < m_stationsImage.Length; i++)
		{
			m_stationsImage[i].color = m_unselectedColor;
		}

		// Stored so the idle bobbing oscillates around the resting height instead of drifting.
		m_cursorInitialYPosition = m_cursorRectTransform.localPosition.y;

		this.BindUntilDestroy("ChangeRadioStation", ChangeToNextStation);
	}

	private void Update()
	{
		if (m_container.activeInHierarchy && !m_cursorIsMoving)
		{
			m_displayTimer += Time.deltaTime;

			// The timer is reset on each change and does not advance during the slide, so the full
			// duration counts from the moment the slide ends.
			if(m_displayTimer >= m_displayDuration)
			{
				m_container.SetActive(false);
				m_displayTimer = 0;
			}

			AnimateCursorIdle();
		}
	}

	private void ChangeToNextStation()
	{
		// A change requested during a slide is dropped, not queued.
		if (m_cursorIsMoving) return;

		m_container.SetActive(true);
		m_displayTimer = 0;

		StartCoroutine(ChangeStationAnimation(m_cursorRectTransform, m_currentStationRectTransform.localPosition.x, m_nextStationRectTransform.localPosition.x, m_animationDuration));
		m_cursorIsMoving = true;
		m_audioSource.Play();
	}

	private IEnumerator ChangeStationAnimation(RectTransform rectTransform, float from, float to, float duration, float delay = 0)
	{
		yield return new WaitForSeconds(delay);

		float timer = 0;
		while (timer <= duration)
		{
			timer += Time.deltaTime;
			rectTransform.localPosition = rectTransform.localPosition.SetX(Mathf.Lerp(from, to, timer / duration));
			// The leaving station fades from white to the unselected colour while the arriving one
			// does the reverse, both following the cursor's progress.
			m_stationsImage[CurrentStationIndex].color = Color.Lerp(Color.white, m_unselectedColor, timer/duration);
			m_stationsImage[NextStationIndex].color = Color.Lerp(m_unselectedColor, Color.white, timer/duration);
			yield return null;
		}
		OnCursorSlidingEnd();
	}

	private void OnCursorSlidingEnd()
	{
		m_currentStationRectTransform = m_nextStationRectTransform;
		m_currentStationCounter++;
		m_nextStationRectTransform = m_stationsRectTransform[NextStationIndex];
		m_cursorIsMoving = false;
	}

	private void AnimateCursorIdle()
	{
		// Swings the cursor up to 2 units above and below its resting Y, with the speed scaling
		// time inside the sine.
		float offset = Mathf.Sin(Time.time * m_cursorIdleAnimSpeed) * 2;
		m_cursorRectTransform.localPosition = m_cursorRectTransform.localPosition.SetY(m_cursorInitialYPosition + offset);
	}
}
