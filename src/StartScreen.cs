/*
 * Drives the title screen. The first key press starts the next cutscene and fades the title canvas
 * groups out on a staggered schedule. Camera movement fades the ambient noise out and the music
 * down. The end of a cutscene turns the player bird and fades in the hearts and canvas groups. All
 * fades and volume changes run as timed coroutines in parallel.
 */
using System.Collections;
using UnityEngine;

public class StartScreen : MonoBehaviour
{
	[SerializeField] private CanvasGroup[] m_canvasGroup;
	[SerializeField] private AudioSource m_backgroundAudioSource;
	[SerializeField] private AudioSource m_ambiantNoiseAudioSource;
	[SerializeField] private SpriteRenderer[] m_hearts;
	private bool m_inputPressed;
	[SerializeField] private Bird m_birdPlayer;
	[SerializeField] private GameObject m_birdAI;

	private void Awake()
	{
		this.BindUntilDestroy<string>("CameraMovement", OnCameraMovement);
		this.BindUntilDestroy<string>("CutScene", EndCutScene);
	}

	private void Update()
	{
		// The flag makes only the first key press count; later presses do nothing.
		if(Input.anyKeyDown && !m_inputPressed)
		{
			m_inputPressed = true;
			GameManager.Instance.CutSceneManager.StartNextCutScene();
			StartCoroutine(Fade(m_canvasGroup[0], 0, 2, 0));
			StartCoroutine(Fade(m_canvasGroup[1], 0, 2, 0));
			StartCoroutine(Fade(m_canvasGroup[2], 0, 2, 0));
			m_canvasGroup[2].gameObject.GetComponent<CanvasAlphaBlink>().enabled = false;
			// Group 3 fades out over 5 seconds after a 2-second delay, and EndCutScene fades it
			// back in later.
			StartCoroutine(Fade(m_canvasGroup[3], 0, 5, 2));
			StartCoroutine(Fade(m_canvasGroup[4], 0, 2, 3));
			StartCoroutine(Fade(m_canvasGroup[5], 0, 2, 3));
		}
	}

	private IEnumerator Fade(CanvasGroup canvas, float toValue, float duration, float delay, bool inOut = false)
	{
		yield return new WaitForSeconds(delay);
		float timer = 0f;
		while (timer < duration)
		{
			timer += Time.deltaTime;
			// Lerps from 1 - toValue to toValue regardless of the current alpha, so a toValue of 0
			// means 1 to 0 and a toValue of 1 means 0 to 1.
			canvas.alpha = Mathf.Lerp(1f - toValue, toValue, timer / duration);
			yield return null;
		}

		if(inOut) 
		{
			timer = 0f;
			// When inOut is set, the same duration plays again in reverse.
			toValue = 1 - toValue;
			while (timer < duration)
			{
				timer += Time.deltaTime;
				canvas.alpha = Mathf.Lerp(1f - toValue, toValue, timer / duration);
				yield return null;
			}
		}
	}

	private void EndCutScene(string name)
	{
		// The player is spawned at run time, so it is taken from the GameManager when none is set.
		if (m_birdPlayer == null)
			m_birdPlayer = GameManager.Instance.Player;
		m_birdPlayer.RotationMovement.AlignForwardToVector(m_birdAI.transform.forward * -1);
		StartCoroutine(Fade(m_hearts[1], 1, 3, 1));
		StartCoroutine(Fade(m_hearts[0], 1, 3, 2));
		StartCoroutine(Fade(m_canvasGroup[3], 1, 3, 4));
		StartCoroutine(Fade(m_canvasGroup[6], 1, 2, 7));
	}

	private void OnCameraMovement(string name)
	{
		StartCoroutine(SmoothVolumeChange(m_ambiantNoiseAudioSource, 0f, 2f));
		StartCoroutine(SmoothVolumeChange(m_backgroundAudioSource, 0.25f, 10f));
	}

	private IEnumerator SmoothVolumeChange(AudioSource audioSource, float toValue, float duration)
	{
		float timer = 0f;
		// Starts from the current volume rather than a fixed value, so the change continues from
		// wherever the volume already is.
		float fromValue = audioSource.volume;
		while (timer < duration)
		{
			timer += Time.deltaTime;
			audioSource.volume = Mathf.Lerp(fromValue, toValue, timer / duration);
			yield return null;
		}
	}

	private IEnumerator Fade(SpriteRenderer spriteRenderer, float toValue, float duration, float delay)
	{
		yield return new WaitForSeconds(delay);
		Color color = spriteRenderer.color;
		float timer = 0f;
		while (timer < duration)
		{
			timer += Time.deltaTime;
			color.a = Mathf.Lerp(1f - toValue, toValue, timer / duration);
			spriteRenderer.color = color;
			yield return null;
		}
	}
}
