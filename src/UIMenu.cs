using UnityEngine;

/// <summary>
/// Base of the in-game menus: opening shows the container and pauses the game, closing hides it
/// and lets time run again.
/// </summary>
public class UIMenu : MonoBehaviour
{
	/// <summary>
	/// A child of the menu rather than its own object, so the menu keeps updating while hidden.
	/// </summary>
	[SerializeField] private GameObject m_container;

	protected GameManager m_gameManager;

	public bool IsOpen => m_container.activeSelf;

	public virtual void Init(GameManager gameManager)
	{
		m_gameManager = gameManager;
	}

	public virtual void OpenMenu()
	{
		m_container.SetActive(true);
		Time.timeScale = 0;
	}

	public virtual void CloseMenu()
	{
		m_container.SetActive(false);
		Time.timeScale = 1;
	}
}
