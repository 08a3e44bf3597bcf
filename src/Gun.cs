/*
 * Fires a projectile through the spawner on each usage call, tagged with this gun's subcategory. A
 * positive time limit stops firing once that much usage time has accumulated, until usage stops
 * and resets the timer. The default of −1 means no limit.
 */
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using static Utils;

public class Gun : Interactible
{
	#region Inspector values
	[Header("Shooting")]
	[SerializeField]
    private ProjectileSpawner m_projectileSpawner;

	private float m_fireTimer = 0f;

	[SerializeField]
	private float m_fireTimeLimit = -1f;
	#endregion

	public override void OnUsage()
	{
		if (m_fireTimeLimit > 0)
		{
			m_fireTimer += Time.deltaTime;
			// With a limit of 2, calls keep firing while the summed delta time is under 2 seconds,
			// then stay silent until OnStopUsage.
			if (m_fireTimer < m_fireTimeLimit)
				m_projectileSpawner.Fire(m_info.SubCategory);
		}
		else
			m_projectileSpawner.Fire(m_info.SubCategory);
	}

	public override void OnStopUsage()
	{
		base.OnStopUsage();

		if (m_fireTimeLimit > 0)
			m_fireTimer = 0f;
	}
}
