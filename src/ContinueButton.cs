/*
 * Hides this object at start unless the progress key exists in PlayerPrefs.
 */
using UnityEngine;

public class ContinueButton : MonoBehaviour
{

	void Start()
	{
		if (!PlayerPrefs.HasKey("Get out of the nest")) gameObject.SetActive(false);

	}
}
