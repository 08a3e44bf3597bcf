using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The place on the bird where accessories are worn, each at most once.
/// </summary>
public class AccessorySlot : MonoBehaviour
{
	private Dictionary<Accessory, GameObject> m_worn = new Dictionary<Accessory, GameObject>();

	public void Equip(Accessory accessory)
	{
		if (m_worn.ContainsKey(accessory)) return;

		// The prefab's own position and rotation become its offset from the slot.
		GameObject worn = Instantiate(accessory.Prefab);
		worn.transform.SetParent(transform, false);
		m_worn.Add(accessory, worn);
	}

	public void RemoveAll()
	{
		foreach (GameObject worn in m_worn.Values)
		{
			Destroy(worn);
		}
		m_worn.Clear();
	}
}
