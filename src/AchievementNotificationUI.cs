/*
 * Shows unlocked achievements one at a time as a panel that slides in, stays, and slides back out,
 * and queues any that arrive in the meantime. The unlock event fills a queue, and the
 * current-achievement field acts as the busy flag. It is set when a notification starts and
 * cleared when its animation ends, which then shows the next queued entry or hides the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementNotificationUI : MonoBehaviour
{
	[Header("Components")]
	[SerializeField] private RectTransform m_notificationRect;
	[SerializeField] private Image m_notifImage;
	[SerializeField] private Text m_notifText;
	[SerializeField] private AudioSource m_audioSource;
	private float m_distance = 0;
	private Achievement m_currentDisplayedAchievement;

	[Header("Visual Tweaks")]
	[SerializeField, Range(1, 10)] private float m_displayDuration = 3;
	[SerializeField, Range(0.1f, 10)] private float m_animationDuration = 1;

	private Queue<Achievement> m_queue = new Queue<Achievement>();

	private void Awake()
	{
		this.BindUntilDestroy<Achievement>("AchievementUnlocked", OnAchievementUnlocked);
		// Half the panel width sets the slide range, so a 400-wide panel moves from x -200 to x
		// 200.
		m_distance = m_notificationRect.rect.width * 0.5f;
		m_notificationRect.gameObject.SetActive(false);
	}

	private void OnAchievementUnlocked(Achievement achievement)
	{
		m_queue.Enqueue(achievement);
		// Only starts a display when idle; otherwise the running animation dequeues this entry
		// when it finishes.
		if (m_currentDisplayedAchievement == null)
		{
			DisplayQueuedAchievement();
		}
	}

	private void DisplayQueuedAchievement()
	{
		m_currentDisplayedAchievement = m_queue.Dequeue();
		m_notifImage.sprite = m_currentDisplayedAchievement.NotificationData.Icon;
		m_notifText.text = m_currentDisplayedAchievement.NotificationData.Text;

		if (!m_notificationRect.gameObject.activeInHierarchy)
			m_notificationRect.gameObject.SetActive(true);

		m_notificationRect.localPosition = new Vector3(-m_distance, - m_notificationRect.rect.height * 0.5f, 0);
		StartCoroutine("NotificationAnimation");
		m_audioSource.Play();
	}

	private IEnumerator SlideHorizontaly(RectTransform rectTransform, float from, float to, float duration, float delay = 0)
	{
		yield return new WaitForSeconds(delay);

		float timer = 0;
		while (timer <= duration)
		{
			timer += Time.deltaTime;
			// On the last step timer / duration can pass 1, but Mathf.Lerp clamps it, so the panel
			// stops exactly at the target.
			rectTransform.localPosition = rectTransform.localPosition.SetX(Mathf.Lerp(from, to, timer / duration));
			yield return null;
		}
	}

	private IEnumerator NotificationAnimation()
	{
		yield return SlideHorizontaly(m_notificationRect, -m_distance, m_distance, m_animationDuration);
		yield return new WaitForSeconds(m_displayDuration);
		yield return SlideHorizontaly(m_notificationRect, m_distance, -m_distance, m_animationDuration);
		m_currentDisplayedAchievement = null;

		if (m_queue.Count > 0)
		{
			DisplayQueuedAchievement();
		}
		else
		{
			m_notificationRect.gameObject.SetActive(false);
		}
	}
}
