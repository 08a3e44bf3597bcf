/*
 * Holds the child CutScene components and starts one by position or by name, passing itself to it.
 * StartNextCutScene moves the index up by one from -1, so the first call plays entry 0.
 */
using NaughtyAttributes;
using UnityEngine;

public class CutSceneManager : MonoBehaviour
{
	[SerializeField] private CutScene[] m_cutscenes;

	private GameManager m_gameManager;
	public GameManager GameManager { get => m_gameManager; set => m_gameManager = value; }

	private bool m_isInCutScene;

	private int m_currentCutSceneIndex = -1;


	/// <summary>
	/// Editor button that fills the array from child components in hierarchy order, and that order
	/// sets the indices.
	/// </summary>
	[Button("Get CutScenes")]
	private void GetCutScenes()
	{
		m_cutscenes = GetComponentsInChildren<CutScene>();
	}


	public void StartNextCutScene()
	{
		m_currentCutSceneIndex++;
		StartCutScene(m_currentCutSceneIndex);
	}

	public void StartCutScene(string name)
	{
		for(int i = 0; i < m_cutscenes.Length; i++)
		{
			if (m_cutscenes[i].Name == name)
			{
				m_cutscenes[i].OnCutSceneStart(this);
				return;
			}
		}
	}

	/// <summary>
	/// An index at or past the end is ignored, so extra StartNextCutScene calls do nothing.
	/// </summary>
	public void StartCutScene(int index)
	{
		if(index < m_cutscenes.Length)
		{
			m_cutscenes[index].OnCutSceneStart(this);
		}
	}
}
