/*
 * Breaks the acorn the first time it hits the environment hard enough or touches a moving object.
 * Cracking swaps the intact model for the cracked one, plays a sound, makes the acorn edible but
 * no longer transportable, marks it solved and reports to the mission system.
 */
using UnityEngine;
using UnibusEvent;

public class Acorn : Interactible
{
	#region Inspector values
	[SerializeField]
	private GameObject m_initialObject;
	[SerializeField]
	private GameObject m_crackedObject;

	[SerializeField]
	[NaughtyAttributes.BoxGroup("Sounds")]
	private SoundPack m_crackSoundPack;

	[SerializeField, Range(0, 100f)]
	private float m_forceToCrack = 2f;
	#endregion

	protected override void OnCollisionWithEnvironment(Collision collision)
	{
		// Squared speeds are compared, so no square root is needed. With the default of 2, an
		// impact at relative speed 1.5 gives 2.25, which is below 4 and is ignored.
		if (collision.relativeVelocity.sqrMagnitude < m_forceToCrack * m_forceToCrack)
			return;

		Crack();
	}

	protected override void OnCollisionWithMovingObjects(Collision collision)
	{
		Crack();
	}

	private void Crack()
	{
		// Once the acorn is solved, later hits of either kind do nothing.
		if (m_isSolved)
			return;

		Unibus.Dispatch<SoundData>("PlaySound", new SoundData(m_crackSoundPack, m_transform.position));

		Utils.SwapGameObjectState(m_initialObject, m_crackedObject);

		m_isTransportable = false;
		m_isEatable = true;
		m_isSolved = true;
		m_info.Note = "Break";

		NotifyMissionSytem();

		if (m_highlighted)
			ToggleHighlight(false);
	}
}
