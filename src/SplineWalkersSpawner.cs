/*
 * Places walkers along a spline, either spread evenly from the object pool when scenes load or, in
 * Pool mode, one more every spawning interval. Amount.x sets how many are placed and the even step
 * between them, and Amount.y caps how many this spawner tracks at once. The cap counts the tracked
 * list, so walkers leave it through ReturnWalkersToPool, the child cleanup or
 * RemoveWalkerFromList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;

public class SplineWalkersSpawner : MonoBehaviour
{
	public BezierSpline Spline;
	public float Offset;
	[HideInInspector] public float Duration = 0;

	public bool RandomizeScale = true;
	[ShowIf("RandomizeScale")]
	public Vector2 ScaleMultiplier = Vector2.one;

	[SerializeField] Interactible[] m_prefabsToSpawn;
	[SerializeField] bool m_spawnOnLoad;
	[SerializeField, MinMaxSlider(0, 100)] public Vector2 Amount = new Vector2(5, 15);
	[SerializeField] [Range(0.1f, 20)] float m_spawningRate = 2f;
	private float m_spawningTimer;

	[Header("Walker variables")]
	public bool LookForward = true;
	[SerializeField, MinMaxSlider(0, 1000)] Vector2 m_duration = new Vector2(60, 70);
	public SplineWalkerMode Mode = SplineWalkerMode.Loop;

	[SerializeField, ReorderableList] List<SplineWalker> m_splineWalkers = new List<SplineWalker>();
	public List<SplineWalker> SplineWalkers { get { return m_splineWalkers; } }

	private void Awake()
	{
		// Picked once per spawner from the min-max duration range.
		Duration = UnityEngine.Random.Range(m_duration.x, m_duration.y);
		this.BindUntilDestroy("ScenesLoaded", OnScenesLoaded);
	}

	private void Update()
	{
		if (Mode == SplineWalkerMode.Pool)
		{
			m_spawningTimer += Time.deltaTime;

			if (m_spawningTimer >= m_spawningRate)
			{
				// Pool-mode spawns pass index 0 and step 0 rather than an even spacing.
				SpawnWalker(this, 0, 0);
				m_spawningTimer = 0;
			}

		}

	}

	private void OnScenesLoaded()
	{
		if (m_spawnOnLoad)
		{
			DestroyChilds();
			SpawnWalkers();
		}
	}


	[Button("Instantiate Prefabs")]
	private void InstantiatePrefabs()
	{
		DestroyChilds();

		if (Amount.x <= 0 || m_prefabsToSpawn == null || m_prefabsToSpawn.Length == 0) return;

		// With Amount.x = 5 the step is 0.2 and walkers get indices 0 to 4. A fractional amount
		// such as 5.5 also runs the loop for i = 5.
		float stepSize = 1 / Amount.x;

		for (int i = 0; i < Amount.x; i++)
		{
			// Prefabs are used in turn, so with two prefabs the walkers alternate between them.
			SplineWalker spawn = Instantiate(m_prefabsToSpawn[i % m_prefabsToSpawn.Length].GetComponent<SplineWalker>());
			spawn.Init(this, i, stepSize);
			m_splineWalkers.Add(spawn);
		}
	}

	[Button("Destroy Childs")]
	private void DestroyChilds()
	{
		if (transform.childCount > 0)
		{
			// Walks backwards because each immediate destroy shifts the later child indices down.
			for (int i = transform.childCount; i > 0; i--)
			{
				DestroyImmediate(transform.GetChild(i - 1).gameObject);
			}
			m_splineWalkers.Clear();
		}
	}

	public void SpawnWalkers()
	{
		StartCoroutine(GetWalkersFromPool());
	}

	public IEnumerator GetWalkersFromPool()
	{
		ReturnWalkersToPool();

		if (Amount.x <= 0 || m_prefabsToSpawn == null || m_prefabsToSpawn.Length == 0) yield break;

		float stepSize = 1 / Amount.x;

		for (int i = 0; i < Amount.x; i++)
		{
			SpawnWalker(this, i, stepSize);
			// Yields after each spawn, so walkers appear one per frame.
			yield return null;
		}
	}

	public void SpawnWalker(SplineWalkersSpawner spawner, int index, float stepSize)
	{
		// Past the cap the request is skipped without notice; in Pool mode this stops spawning
		// until walkers are removed from the list.
		if (m_splineWalkers.Count >= Amount.y) return;

		Interactible item = (Interactible)GameManager.Instance.PoolerManager.GetItemFromPool(m_prefabsToSpawn[UnityEngine.Random.Range(0, m_prefabsToSpawn.Length)]);

		if (item == null)
		{
			Debug.Log("Please drag the prefab in the Pooler manager list");
			return;
		}

		if (item.SplineWalker == null)
		{
			Debug.Log("no spline walker reference on the prefab");
			return;
		}

		item.SplineWalker.Init(spawner, index, stepSize);
		item.OnStart();

		m_splineWalkers.Add(item.SplineWalker);
	}

	public void ReturnWalkersToPool()
	{
		for (int i = 0; i < m_splineWalkers.Count; i++)
		{
			m_splineWalkers[i].Interactible.ReturnToPool();
		}

		m_splineWalkers.Clear();
	}

	public void RemoveWalkerFromList(SplineWalker walker)
	{
		if (m_splineWalkers.Contains(walker))
			m_splineWalkers.Remove(walker);
	}
}
