using UnityEngine;

/// <summary>
/// Something the bird can wear: its menu name and icon, whether it is unlocked, and the prefab the
/// accessory slot puts on the bird.
/// </summary>
public class Accessory : ScriptableObject
{
	[SerializeField] private string m_name = System.String.Empty;
	[SerializeField] private Sprite m_icon = null;
	[SerializeField] private GameObject m_prefab = null;
	[SerializeField] private bool m_isUnlocked = false;

	public string Name => m_name;
	public Sprite Icon => m_icon;
	public GameObject Prefab => m_prefab;
	public bool IsUnlocked { get => m_isUnlocked; set => m_isUnlocked = value; }
}
