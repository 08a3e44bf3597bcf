/*
 * Pooled projectile that a spawner places at its shooting point and launches. On its first
 * collision while active, it may push nearby bodies with an explosion, drops a pooled decal at the
 * contact point, requests sound and VFX through events, turns its trail off and returns to the
 * pool. Hitting a moving object also parents the decal to that object.
 */
using UnityEngine;
using UnibusEvent;

public class Projectile : Interactible
{
    [Header("Projectile specific")]
    #region Inspector Values
    [SerializeField]
    private MeshRenderer m_mesh;

    [SerializeField]
    private TrailRenderer m_trail;

    public float Damage;
    public bool IsPoo;

    [Header("Visuals and sound")]
    [SerializeField]
    private GameObject m_decalPrefab;

    [SerializeField]
    private SoundPack m_soundPack;

    [SerializeField]
    private VFXPack m_vfxPack;

    public bool m_isEplosive;

    [SerializeField]
    [NaughtyAttributes.ShowIf("m_isEplosive")]
    [NaughtyAttributes.Slider(0, 1000)]
    private float m_explosionIntensity = 50f;
    [SerializeField]
    [NaughtyAttributes.ShowIf("m_isEplosive")]
    [NaughtyAttributes.Slider(0, 100)]
    private float m_explosionRadius = 15f;
    [SerializeField]
    [NaughtyAttributes.ShowIf("m_isEplosive")]
    [NaughtyAttributes.Slider(0, 20)]
    private float m_explosionLiftForce = 3f;

    [SerializeField]
    private string m_vfxName = string.Empty;


	#endregion

	public void Init(ProjectileSpawner spawner)
    {
        m_rigidBody.position = spawner.ShootingPoint.position;
        m_rigidBody.rotation = spawner.ShootingPoint.rotation;

        // Forward speed is exactly Strenght, and the right and up components are each random
        // within ±Noise. With Noise 0.5, each sideways component falls between −0.5 and 0.5.
        Vector3 velocityWithNoise = spawner.ShootingPoint.right * UnityEngine.Random.Range(-spawner.Noise, spawner.Noise) +
            spawner.ShootingPoint.up * UnityEngine.Random.Range(-spawner.Noise, spawner.Noise) +
            spawner.ShootingPoint.forward * spawner.Strenght;

        // Adds the owner's velocity, so shots fired while moving keep that motion.
        m_rigidBody.velocity = spawner.Owner.Rigidbody.velocity + velocityWithNoise;

        if(m_mesh != null)
            m_mesh.material.color = spawner.Color;

        if (m_trail != null)
            Invoke("EnableTrail", 0.05f);

    }

    private void EnableTrail()
    {
        m_trail.enabled = true;
    }

    protected override void OnCollisionWithEnvironment(Collision collision)
    {
        OnHit(collision);
    }

    protected override void OnCollisionWithMovingObjects(Collision collision)
    {
        OnHit(collision, true);
    }

    private void OnHit(Collision collision, bool setDecalParent = false)
    {
        // A projectile that is inactive in the hierarchy ignores further collisions, so its
        // effects run once per activation.
        if (!gameObject.activeInHierarchy)
            return;

        if(m_isEplosive)
        {
            Utils.ApplyExplosionForce(m_explosionIntensity, m_explosionRadius, m_transform.position, m_explosionLiftForce);
        }

		if (m_decalPrefab != null)
		{
			// The cast requires the decal prefab's pooled component to be a PooDecal.
			PooDecal decal = (PooDecal)GameManager.Instance.PoolerManager.GetItemFromPool(m_decalPrefab);
			decal.Transform.position = collision.contacts[0].point + Vector3.up * 0.001f;
			// Aligning the decal's up axis with the surface normal lays it flat on the face that
			// was hit.
			decal.Transform.up = collision.contacts[0].normal;

			// Decals on moving objects are parented so they move with them; others are unparented, as
			// a pooled decal may still hang under the moving object it was last on.
			decal.Transform.SetParent(setDecalParent ? collision.gameObject.transform : null);
		}

		if (m_soundPack != null)
        {
            Unibus.Dispatch<SoundData>("PlaySound", new SoundData(m_soundPack, m_transform.position));
        }

        if(m_vfxPack != null)
        {
            Unibus.Dispatch<VFXData>("PlayVFX", new VFXData(m_vfxPack, collision.contacts[0].point, m_vfxName, null));
        }

        if (m_trail != null)
            m_trail.enabled = false;


        ReturnToPool();
    }
}
