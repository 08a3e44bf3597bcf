using UnityEngine;

/// <summary>
/// Start of the UI scene: hands the GameManager to the menus and the radio picker, and opens or
/// closes the option menu on the Option button.
/// </summary>
public class UIManager : MonoBehaviour
{
	[SerializeField] private OptionMenu m_optionMenu;
	[SerializeField] private AccessoryMenu m_accessoryMenu;
	[SerializeField] private RadioStationsUI m_radioStationsUI;

	private InputManager m_inputManager;

	private void Start()
	{
		GameManager gameManager = GameManager.Instance;
		m_inputManager = gameManager.InputManager;

		m_optionMenu.Init(gameManager);
		m_accessoryMenu.Init(gameManager);
		m_radioStationsUI.Init(gameManager);

		m_optionMenu.CloseMenu();
		m_accessoryMenu.CloseMenu();
	}

	private void Update()
	{
		if (!m_inputManager.StartButtonDown) return;

		if (m_optionMenu.IsOpen)
		{
			m_optionMenu.CloseMenu();
		}
		else
		{
			m_optionMenu.OpenMenu();
		}
	}
}
