/*
 * Fills a menu of accessory buttons from the pooler's accessory list, enabling buttons and showing
 * icons only for unlocked accessories, and equips the accessory matching a clicked button into the
 * player's accessory slot. Buttons and icons are offset by one from the accessory array, so
 * accessory i sits at button i + 1.
 */
using UnityEngine;
using UnityEngine.UI;
using NaughtyAttributes;

public class AccessoryMenu : UIMenu
{
	[SerializeField, ReorderableList] private Button[] m_buttons;
	[SerializeField, ReorderableList] private Image[] m_icons;

	private Accessory[] m_accessories;

	public override void OpenMenu()
	{
		base.OpenMenu();
		m_gameManager.Player.View.OnMenu(true);

		m_accessories = m_gameManager.PoolerManager.Accessories;
		for (int i = 0; i < m_accessories.Length; i++)
		{
			m_buttons[i + 1].interactable = m_accessories[i].IsUnlocked;
			if (m_accessories[i].IsUnlocked) m_icons[i + 1].sprite = m_accessories[i].Icon;

		}

		for (int i = m_accessories.Length + 1; i < m_buttons.Length - 1; i++)
		{
			m_buttons[i].interactable = false;
		}

		m_buttons[0].Select();
	}

	public override void CloseMenu()
	{
		base.CloseMenu();
		m_gameManager.Player.View.OnMenu(false);
	}

	[Button]
	public void GetChildrenData()
	{
		m_buttons = GetComponentsInChildren<Button>();
		m_icons = new Image[m_buttons.Length];
		for (int i = 0; i < m_icons.Length; i++)
		{
			m_icons[i] = m_buttons[i].transform.GetChild(0).GetComponent<Image>();
		}
	}


	public void OnClicked(Button button)
	{
		int index = 0;
		for (int i = 0; i < m_buttons.Length; i++)
		{
			if (button == m_buttons[i])
			{
				// Reverses the one-slot offset, so the button at index 3 equips accessory 2.
				index = i - 1;
			}
		}

		m_gameManager.Player.AccessorySlot.Equip(m_accessories[index]);
	}

	public void RemoveAll()
	{
		m_gameManager.Player.AccessorySlot.RemoveAll();
	}
}
