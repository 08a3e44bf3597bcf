using UnityEngine;

/// <summary>
/// Groups spline spawners so their walkers can be raised together, as the flying cars option does.
/// </summary>
public class SplineSpawnerVolume : MonoBehaviour
{
	public void AdjustSpawnersOffset(float offset)
	{
		foreach (SplineWalkersSpawner spawner in GetComponentsInChildren<SplineWalkersSpawner>(true))
		{
			spawner.Offset = offset;
		}
	}
}
