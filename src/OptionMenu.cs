/*
 * Mirrors the game manager's options in toggles and routes each toggle and cheat button to a game
 * manager, player or mission action. It keeps the cheat buttons locked until a PlayerPrefs flag is
 * set. Init copies states and names by position, so toggle i and name label i must line up with
 * Options[i].
 */
using UnityEngine;
using UnityEngine.UI;
using NaughtyAttributes;

public class OptionMenu : UIMenu
{
	[SerializeField, ReorderableList] private Toggle[] m_optionsToggle;
	[SerializeField, ReorderableList] private Text[] m_optionsName;
	[SerializeField, ReorderableList] private Button[] m_cheatsButton;
	[SerializeField, ReorderableList] private Text[] m_cheatsText;
	private string[] m_initialTexts = new string[4];

	public override void Init(GameManager gameManager)
    {
        base.Init(gameManager);
		for (int i = 0; i < m_optionsToggle.Length; i++)
		{
			m_optionsToggle[i].isOn = m_gameManager.Options[i].State;
			m_optionsName[i].text = m_gameManager.Options[i].Name;
		}

		for (int i = 0; i < m_cheatsButton.Length; i++)
		{
			m_initialTexts[i] = m_cheatsText[i].text;
			// PlayerPrefs.GetInt returns 0 when the key is missing, so cheats stay locked until
			// the flag is stored as non-zero. Each label's text is saved in m_initialTexts before
			// it is replaced.
			if (PlayerPrefs.GetInt("Cheats") == 0)
			{
				m_cheatsText[i].text = "Read the credits to unlock me!";
				m_cheatsButton[i].interactable = false;
			}
		}

	}

	public override void OpenMenu()
    {
        base.OpenMenu();
        m_optionsToggle[0].Select();
        UnibusEvent.Unibus.Dispatch<bool>("JoystickPlugged", InputManager.Instance.JoystickPlugged);
        
    }

	public void ToggleInvertedControls(bool toggle)
	{
		m_gameManager.SetOption("Inverted controls", toggle);
	}

	public void ToggleDebugText(bool toggle)
	{
		m_gameManager.SetOption("Debug text", toggle);
	}

	public void ToggleUnlimitedPoo(bool toggle)
	{
		m_gameManager.SetOption("Infinite poo", toggle);
	}

	public void ToggleDisplaySpeed(bool toggle)
	{
		m_gameManager.SetOption("Display speed", toggle);
	}

	public void ToggleFlyingCars(bool toggle)
	{
		m_gameManager.SetOption("Flying cars", toggle);

		// Every spawner volume in the scene is shifted by 50 units when flying cars are on, and
		// back to 0 when they are off.
		foreach(SplineSpawnerVolume spawnerVolume in FindObjectsOfType<SplineSpawnerVolume>())
		{
			spawnerVolume.AdjustSpawnersOffset(toggle ? 50 : 0);
		}
	}

	public void GiveMoney()
	{
		m_gameManager.Player.AffectMoney(100);
	}

	public void SucceedCurrentMission()
	{
		// These cheat buttons can be pressed with no mission system present, and both mission
		// actions then do nothing.
		if (m_gameManager.MissionSystem == null) return;

		m_gameManager.MissionSystem.SucceedCurrentMission();
	}

	public void AbandonCurrentMission()
	{
		if (m_gameManager.MissionSystem == null) return;

		m_gameManager.MissionSystem.AbandonCurrentMission();
	}

	public void Quit()
	{
		m_gameManager.QuitGame();
	}

	public void ReloadGame()
	{
		m_gameManager.ReloadGame();
	}

	public void UnlockAllAccessories()
	{
		foreach (Accessory accessory in m_gameManager.PoolerManager.Accessories)
		{
			UnibusEvent.Unibus.Dispatch<Accessory>("AccessoryUnlock", accessory);
		}
	}
}
