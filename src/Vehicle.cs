/*
 * A pooled interactive vehicle that reacts to poo, bullets, moving objects and explosions. When
 * set to detach, a hit rolls against an accident chance. On success the vehicle leaves its spline
 * walker, turns into a physics body pushed by curve-driven force and torque, and pays coins if the
 * player is close. A bullet that leaves health at or below a threshold starts smoke and a timed
 * damage drain. OnDeath explodes, pays again, notifies missions and returns the vehicle to the
 * pool. A one-second cooldown separates interactions, and a horn-pack sound may play at random
 * intervals otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Analytics;

public class Vehicle : Interactible
{
    [Header("Vehicle"), SerializeField] private bool                m_detachFromSpline                = false;

    /// <summary>
    /// Starting chance, in percent, that a poo hit detaches the vehicle; each failed roll raises
    /// it.
    /// </summary>
    [SerializeField, ShowIf("m_detachFromSpline"), Slider(0,100)] 
    private int m_pooAccidentPercentage = 50;
    
    [SerializeField, ShowIf("m_detachFromSpline")]private AnimationCurve     m_intensityCurve                  = new AnimationCurve();
    [SerializeField, ShowIf("m_detachFromSpline"), Slider(1, 100000)]private float                m_forwardForceIntensity           = 4f;
    
    [SerializeField, ShowIf("m_detachFromSpline"), Slider(1, 1000)]private float                m_rotationSpeed                   = 4f;
    [SerializeField, ShowIf("m_detachFromSpline"), Slider(1, 10)]private float                  m_forceApplicationTime            = 4f;
    
    [SerializeField, ShowIf("m_detachFromSpline")] private AnimationCurve m_torqueCurve = new AnimationCurve();
    
    [SerializeField] private bool m_randomMaterial;
    [SerializeField, ShowIf("m_randomMaterial")] private Material[] m_materials;

    [Header("Explosion")] 
    [SerializeField, Slider(0, 1)] private float m_explosionHealthTreshold = 1f;
    [SerializeField, Slider(0,20)] private float m_timeBeforeExplosion = 5f;
    [SerializeField, Slider(0,1000)] private float m_explosionIntensity = 50f;
    [SerializeField, Slider(0,100)] private float m_explosionRadius = 15f;
    [SerializeField, Slider(0,20)] private float m_explosionLiftForce = 3f;

    [Header("Spawn Money"), SerializeField] private ObjectSpawner m_objectSpawner;
    [SerializeField] private float m_rewardDistance = 50f;
    [SerializeField, Range(0, 10)] private int m_onDetachAmount = 3;
    [SerializeField] private CoinType m_onDetachCoinType;
    [SerializeField, Range(0, 10)] private int m_onExplosionAmount = 1;
    [SerializeField] private CoinType m_onExplosionCoinType = CoinType.GOLD;
    
    [SerializeField, BoxGroup("Sounds")] private SoundPack m_hornSoundPack;
    [SerializeField, BoxGroup("Sounds")] private string m_soundName;
    [SerializeField, BoxGroup("Sounds")] private bool m_playSoundRandomly;
    [SerializeField, BoxGroup("Sounds"), MinMaxSlider(10,200), ShowIf("m_playSoundRandomly")] private Vector2 m_randomDelay = new Vector2(10f,60f);

    [SerializeField, BoxGroup("VFX")] private VFXPack m_smokeVFXPack;
    
    [SerializeField, BoxGroup("VFX")] private string m_vfxName;
    [SerializeField, BoxGroup("VFX")] private Transform[] m_smokePoints;
    
    [SerializeField, BoxGroup("VFX")] private VFXPack m_explosionVFXPack;


    /// <summary>
    /// Set to m_timeBetweenInteraction after each detach attempt and counted down in Update.
    /// DetachFromSpline rolls only when it is exactly 0, which the clamp in Update makes reachable.
    /// </summary>
    private float m_interactionTimer = 0f;
    private float m_timeBetweenInteraction = 1f;

    private float m_randomSoundDelay;
    private float m_randomSoundTimer;

    private bool m_poodOn;

    /// <summary>
    /// The poo chance as set, which each spawn starts from again.
    /// </summary>
    private int m_initialPooAccidentPercentage;

    protected override void Awake()
    {
        base.Awake();
        m_initialPooAccidentPercentage = m_pooAccidentPercentage;
    }

    public override void OnStart()
    {
        base.OnStart();
        m_poodOn = false;
        // Restores the configured chance, because failed rolls raise it during a life.
        m_pooAccidentPercentage = m_initialPooAccidentPercentage;
        if(m_playSoundRandomly)
        {
            m_randomSoundDelay = Random.Range(m_randomDelay.x, m_randomDelay.y);
        }

        if (m_randomMaterial && m_materials != null)
        {
            Utils.SetRandomMeshMaterial(m_transform, m_materials);
        }
    }

    private void Update()
    {
        // The random sound timer advances only while no interaction cooldown is running.
        if(m_interactionTimer > 0)
        {
            m_interactionTimer -= Time.deltaTime;
            if(m_interactionTimer <= 0)
            {
                m_interactionTimer = 0f;
            }
        }
        else if(m_playSoundRandomly)
        {
            m_randomSoundTimer += Time.deltaTime;
            if(m_randomSoundTimer >= m_randomSoundDelay)
            {
                UnibusEvent.Unibus.Dispatch("PlaySound", new SoundData(m_hornSoundPack, m_soundName, m_transform.position));
                m_randomSoundTimer = 0f;
                m_randomSoundDelay = Random.Range(m_randomDelay.x, m_randomDelay.y);
            }
        }
    }

    protected override void OnCollisionWithPoo()
    {
        // Missions hear only about the first poo hit, but every hit may still detach the vehicle.
        if(!m_poodOn)
        {
            m_info.Note = "Poo";
            NotifyMissionSytem();
            m_poodOn = true;
        }
        
        if(m_detachFromSpline)
        {
            DetachFromSpline(m_pooAccidentPercentage);
        }
    }
	
    protected override void OnCollisionWithBullet(Projectile projectile)
    {
        if (m_detachFromSpline)
        {
            // A bullet attempts a detach at 100 percent, which always succeeds, but the cooldown
            // can still block it.
            DetachFromSpline(100);
        }

        ApplyDamage(projectile.Damage);
        // IsDead is checked after the damage, so the countdown starts only if this hit left the
        // vehicle alive.
        if (HealthRatio <= m_explosionHealthTreshold && !IsDead)
        {
            StartCoroutine(PrepareToExplode(m_timeBeforeExplosion));
        }
    }

    protected override void OnCollisionWithMovingObjects(Collision collision)
    {
        base.OnCollisionWithMovingObjects(collision);
        // Once solved, further collisions skip the detach and the CarCollision event.
        if (m_isSolved)
        {
            return;
        }

        if (m_detachFromSpline)
        {
            DetachFromSpline(100);
        }
        UnibusEvent.Unibus.Dispatch("CarCollision");
    }

    private void DetachFromSpline(int accidentPercentage)
    {
        if (m_isSolved)
        {
            return;
        }
        
        // At 50 percent, Random.Range(0, 100) returns 0..99, and the values 0..50 detach, which is
        // 51 of 100. A miss adds the attempted percentage to the poo chance, so the next poo roll
        // uses 100 and always succeeds.
        if(m_interactionTimer == 0)
        {
            UnibusEvent.Unibus.Dispatch("PlaySound", new SoundData(m_hornSoundPack, m_soundName, m_transform.position));
            if (Random.Range(0, 100) <= accidentPercentage)
            {
                if (m_splineWalker != null)
                {
                    m_splineWalker.enabled = false;
                }

                m_rigidBody.isKinematic = false;
                StartCoroutine(ApplyForces());
                SpawnCoins((int) m_onDetachCoinType, m_onDetachAmount);
                // Marking the vehicle solved stops later detaches and coin payouts on this path.
                m_isSolved = true;
            }
            else
            {
                m_pooAccidentPercentage += accidentPercentage;
            }
            m_interactionTimer = m_timeBetweenInteraction;
        }
    }

    private IEnumerator ApplyForces() {

        float timer = 0f;
        float timeToCompletionRatio = 0f;
        // A float roll of exactly 0 picks -1. Either way, the spin direction stays fixed for the
        // whole push.
        int directionModifier = Random.Range(-1f, 1f) > 0 ? 1 : -1;

        while(timer <= m_forceApplicationTime)
        {
            timer += Time.deltaTime;
            // The ratio runs from 0 to just over 1 and samples both curves, so their shape over
            // 0..1 sets how force and torque rise and fall. With 4 seconds, after 1 second both
            // curves are read at 0.25.
            timeToCompletionRatio = timer / m_forceApplicationTime;

            var torque = new Vector3(0f, directionModifier * m_rotationSpeed * m_torqueCurve.Evaluate(timeToCompletionRatio), 0f);
            m_rigidBody.AddTorque(torque, ForceMode.Acceleration);
            
            Utils.ApplyForce(m_transform.forward, m_forwardForceIntensity * m_intensityCurve.Evaluate(timeToCompletionRatio), ForceMode.Force,
                m_rigidBody);
            
            yield return null;
        }

        yield return null;

    }

    /// <summary>
    /// Order matters: explode and pay out while the transform is still in place, then leave the
    /// spawner list, notify missions and tell VehicleDestroyed, and only then return to the pool.
    /// </summary>
    protected override void OnDeath()
    {
        Utils.ApplyExplosionForce(m_explosionIntensity, m_explosionRadius, m_transform.position, m_explosionLiftForce);
        UnibusEvent.Unibus.Dispatch("PlayVFX", new VFXData(m_explosionVFXPack, m_transform.position));
        
        SpawnCoins((int)m_onExplosionCoinType, m_onExplosionAmount);
        // The looping smoke would otherwise go back to the pool under the vehicle and smoke again.
        for (int i = 0; i < m_smokePoints.Length; i++)
        {
            UnibusEvent.Unibus.Dispatch("StopVFX", new VFXData(m_smokeVFXPack, Vector3.zero, m_vfxName, m_smokePoints[i]));
        }
        
        if (m_splineWalker != null)
        {
            m_splineWalker.RemoveFromSpawnerList();
        }

        m_info.Note = "Destroy";
        NotifyMissionSytem();
        base.OnDeath();
        
        ReturnToPool();
    }

    public override void OnHitByExplosion(float intensity, float radius, Vector3 explosionPos, float liftForce = 0)
    {
        // Explosions detach only when a spline walker exists, unlike the other hit paths.
        if(m_splineWalker != null && m_detachFromSpline)
        {
            DetachFromSpline(100);
        }
        // A fixed 5 damage and an upward impulse of 10 apply whatever the intensity and radius,
        // before the base handling runs.
        ApplyDamage(5f);
        Utils.ApplyForce(Vector3.up, 10f, ForceMode.Impulse, m_rigidBody);

        base.OnHitByExplosion(intensity, radius, explosionPos, liftForce);
    }

    private IEnumerator PrepareToExplode(float countdown)
    {
        float timer = 0f;
        // Spreads the health held when the countdown begins over the countdown, using the delta
        // time of the first frame. Health 100, a 5-second countdown and 0.02-second frames give
        // 0.4 per frame.
        float damagePerFrame = (1 / countdown * m_health) * Time.deltaTime;

        for(int i = 0; i < m_smokePoints.Length; i++)
        {
            UnibusEvent.Unibus.Dispatch("PlayVFX", new VFXData(m_smokeVFXPack, Vector3.zero, m_vfxName, m_smokePoints[i]));
        }

        while(timer < countdown)
        {
            timer += Time.deltaTime;
            ApplyDamage(damagePerFrame);
            yield return null;
        }
    }
    
    
    private void SpawnCoins(int coinType, int amount)
    {
        if (m_objectSpawner == null)
        {
            return;
        }

        // Compares squared distances to avoid a square root. With a reward distance of 50, coins
        // spawn only when the player is within 50 units (2500 squared).
        float sqrDistance = (m_gameManager.Player.Position - m_transform.position).sqrMagnitude;
        
        
        if (sqrDistance > (m_rewardDistance * m_rewardDistance))
        {
            return;
        }
	    
        // The coin type value is passed as the second argument.
        m_objectSpawner.SpawnPrefabs(amount, coinType, true);
    }
}
