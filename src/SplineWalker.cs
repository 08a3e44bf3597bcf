using UnityEngine;

/// <summary>
/// Moves its interactible along the spawner's spline, from start to end in the spawner's Duration
/// seconds, raised by the spawner's Offset.
/// </summary>
public class SplineWalker : MonoBehaviour
{
	[SerializeField] private Interactible m_interactible;

	private SplineWalkersSpawner m_spawner;
	private float m_progress;
	private bool m_isPaused;
	private Vector3 m_initialScale;

	public Interactible Interactible => m_interactible;

	private void Awake()
	{
		m_initialScale = transform.localScale;
	}

	/// <summary>
	/// Walkers are spread along the spline: with a step of 0.2, walker 3 starts at 0.6.
	/// </summary>
	public void Init(SplineWalkersSpawner spawner, int index, float stepSize)
	{
		m_spawner = spawner;
		m_progress = index * stepSize;
		m_isPaused = false;
		enabled = true;
		// A walker knocked or killed into free physics comes back driven again and at rest.
		Rigidbody body = m_interactible.Rigidbody;
		body.velocity = body.angularVelocity = Vector3.zero;
		body.isKinematic = true;
		if (spawner.RandomizeScale)
		{
			transform.localScale = m_initialScale * Random.Range(spawner.ScaleMultiplier.x, spawner.ScaleMultiplier.y);
		}
		Move();
	}

	private void Update()
	{
		if (m_isPaused || m_spawner == null) return;

		m_progress += Time.deltaTime / m_spawner.Duration;
		if (m_progress > 1f)
		{
			if (m_spawner.Mode == SplineWalkerMode.Loop)
			{
				m_progress -= 1f;
			}
			else
			{
				RemoveFromSpawnerList();
				m_interactible.ReturnToPool();
				return;
			}
		}
		Move();
	}

	private void Move()
	{
		// The offset is read every frame, so raising the spawner moves its walkers at once.
		transform.position = m_spawner.Spline.GetPoint(m_progress) + Vector3.up * m_spawner.Offset;
		if (m_spawner.LookForward)
		{
			transform.rotation = Quaternion.LookRotation(m_spawner.Spline.GetDirection(m_progress));
		}
	}

	public void Pause()
	{
		m_isPaused = true;
	}

	public void Resume()
	{
		m_isPaused = false;
	}

	public void RemoveFromSpawnerList()
	{
		if (m_spawner != null) m_spawner.RemoveWalkerFromList(this);
	}
}
