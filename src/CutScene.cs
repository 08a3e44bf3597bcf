using System.Collections;
using UnityEngine;

/// <summary>
/// A timed cutscene: player input is off from its start until its duration has passed.
/// </summary>
public class CutScene : MonoBehaviour
{
	[SerializeField] private string m_name;
	[SerializeField, Range(0, 60)] private float m_duration = 5;

	public string Name => m_name;

	public void OnCutSceneStart(CutSceneManager cutSceneManager)
	{
		UnibusEvent.Unibus.Dispatch<bool>("CutScene", true);
		UnibusEvent.Unibus.Dispatch<string>("CameraMovement", m_name);
		StartCoroutine(EndAfterDuration());
	}

	private IEnumerator EndAfterDuration()
	{
		yield return new WaitForSeconds(m_duration);
		// Input comes back before the listeners of the end run.
		UnibusEvent.Unibus.Dispatch<bool>("CutScene", false);
		UnibusEvent.Unibus.Dispatch<string>("CutScene", m_name);
	}
}
