/*
 * Drives a pedestrian that reacts to the player and the world. It inherits collision routing from
 * Interactible and answers each kind of hit with a hit, fall or death animation, a sound, a
 * mission note and a coin reward. OnStart must run before any reaction, because it clears the
 * state flags, picks a random body mesh and equips a pooled item into the hand. Timed Invoke calls
 * to ResumeWalking end the short reactions, while m_isDead, m_poodOn and m_isDancing decide which
 * reactions may still fire.
 */
using UnityEngine;
using System.Collections;
using NaughtyAttributes;

public class Agent : Interactible
{
    [Header("Soundpacks")]
    [SerializeField]
    private SoundPack m_hurtSoundPack;

    [SerializeField]
    private SoundPack m_angrySoundPack;

    /// <summary>
    /// SetRandomHumanType casts the chosen mesh index to this enum, so index 0 maps to WOMAN, 1 to
    /// MEN and so on, and the name becomes the info subcategory.
    /// </summary>
    private enum HumanType
    {
        WOMAN, MEN, GRANDMA, GRANDPA
    }

    [Header("Holding Item")]
    [SerializeField]
    private Interactible[] m_itemPrefabs;

    [SerializeField]
    private Interactible[] m_gunPrefabs;

    /// <summary>
    /// Chance from 0 to 1 that EquipItem draws from m_gunPrefabs instead of m_itemPrefabs.
    /// </summary>
    [SerializeField]
    private float m_gunProbability = 0.25f;

    [SerializeField]
    private Transform m_handTransform;

    [Header("Collision with Player")]
    [SerializeField, Range(0f, 100f)]
    private float m_forceToHitReaction = 5f;

    [SerializeField, Range(0f, 100f)]
    private float m_forceToFall = 15;

    [SerializeField, Range(0f, 50f)]
    private float m_maxThrowingForce = 10f;

    [Header("Spawn Money")]
    [SerializeField]
    private ObjectSpawner m_objectSpawner;

    /// <summary>
    /// Largest player distance that still earns a coin reward. SpawnCoins compares it squared.
    /// </summary>
    [SerializeField]
    private float m_rewardDistance = 50f;

    [SerializeField]
    private CoinType m_onFallCoinType = CoinType.SILVER;

    [SerializeField]
    private CoinType m_onPooCoinType = CoinType.SILVER;

    [SerializeField]
    private CoinType m_onDeathCoinType = CoinType.GOLD;

    [SerializeField]
    private CoinType m_onHitCoinType;

    [Header("Human Type Variations")]
    [SerializeField]
    private bool m_randomizeType = true;

    [ShowIf("m_randomizeType"), SerializeField]
    private SkinnedMeshRenderer m_skinnedMeshRenderer;

    [ShowIf("m_randomizeType"), SerializeField]
    private Mesh[] m_meshes;

    [Header("Animations")]
    [SerializeField]
    private bool m_singleIdleAnimation;

    /// <summary>
    /// Fixed IdleAnimation value, used both at rest and while dancing when m_singleIdleAnimation is
    /// set.
    /// </summary>
    [ShowIf("m_singleIdleAnimation"), SerializeField, Slider(0, 14)]
    private int m_animationIndex;

    [SerializeField]
    private bool m_randomYRotation;

    /// <summary>
    /// Animator parameter names, which must match the parameters of the animator controller.
    /// </summary>
    private const string m_pood = "Pood";
    private const string m_hit = "Hit";
    private const string m_fall = "Fall";
    private const string m_die = "Die";
    private const string m_impactDirection = "ImpactDirection";
    private const string m_speed = "Speed";
    private const string m_idleAnimation = "IdleAnimation";

    /// <summary>
    /// Exclusive upper bound for the random dance index, so dances use 1 to 15. 0 is the non-dance
    /// value restored on boombox exit.
    /// </summary>
    private const int m_danceAnimationCount = 16;

    /// <summary>
    /// Set while a poo reaction is active, so further droppings are ignored until ResumeWalking or
    /// OnBoomboxExit clears it.
    /// </summary>
    private bool m_poodOn;
    private bool m_isDancing;

    private HumanType m_humanType;

    /// <summary>
    /// Death flag of the agent itself, checked by every reaction. It is separate from the
    /// health-based IsDead of the base class.
    /// </summary>
    private bool m_isDead;

    public override void OnStart()
    {
        base.OnStart();

        // Inactive objects stop here, without resetting flags, rolling a type or taking an item.
        if (!gameObject.activeInHierarchy) return;

        m_isDead = false;
        m_poodOn = false;
        m_isDancing = false;

        // This also runs EquipItem, so an agent holding nothing gets a new pooled item on each
        // OnStart.
        SetRandomHumanType();

        if (m_animator != null)
        {
            m_animator.SetBool(m_die, false);

            // A spline walker means the agent walks, so the Speed parameter drives locomotion.
            // Otherwise a fixed idle pose may be chosen.
            if(m_splineWalker != null)
            {
                m_animator.SetFloat(m_speed, 1f);
            }
            else if(m_singleIdleAnimation)
            {
                m_animator.SetInteger(m_idleAnimation, m_animationIndex);
            }
        }
        // Only Y is randomized, so the agent stays upright.
        if (m_randomYRotation) m_transform.localEulerAngles = m_transform.localEulerAngles.SetY(UnityEngine.Random.Range(0f, 360f));
    }

    public void OnBoomboxEnter()
    {
        // Repeated enter calls while dancing are ignored, so the dance index is not rolled again.
        if (m_isDead || m_isDancing)
        {
            return;
        }

        if (m_splineWalker != null)
        {
            m_splineWalker.Pause();
        }

        m_info.Note = "Dancing";
        NotifyMissionSytem();

        // Integer Random.Range excludes its upper bound, so (1, 16) yields 1 to 15.
        int animationIndex = !m_singleIdleAnimation ? UnityEngine.Random.Range(1, m_danceAnimationCount) : m_animationIndex;

        m_animator.SetInteger(m_idleAnimation, animationIndex);

        m_isDancing = true;

        UnibusEvent.Unibus.Dispatch("HumanDancing");
    }

    public void OnBoomboxExit()
    {
        if (m_isDead || !m_isDancing)
        {
            return;
        }

        if (m_splineWalker != null)
        {
            m_splineWalker.Resume();
        }

        m_animator.SetInteger(m_idleAnimation, !m_singleIdleAnimation ? 0 : m_animationIndex);

        m_isDancing = false;
        // Droppings taken while dancing were never followed by ResumeWalking, which clears this.
        m_poodOn = false;
    }

    protected override void OnCollisionWithPoo()
    {
        // m_poodOn makes the reaction fire once per window: a second dropping within 4.5 seconds,
        // or before the boombox exit while dancing, is ignored.
        if (m_poodOn || m_isDead)
        {
            return;
        }

        Drop();
        // Pood is pulsed: it is set here and cleared at the end of the frame by ResetAnimatorBool,
        // so the transition fires once.
        m_animator.SetBool(m_pood, true);
        StartCoroutine(ResetAnimatorBool(m_pood));

        UnibusEvent.Unibus.Dispatch("PlaySound", new SoundData(m_angrySoundPack, m_transform.position));

        m_info.Note = "Poo";
        NotifyMissionSytem();

        if (m_splineWalker != null)
        {
            m_splineWalker.Pause();
        }
        m_poodOn = true;

        SpawnCoins((int)m_onPooCoinType);

        // While dancing, the walker stays paused, and OnBoomboxExit resumes it and clears m_poodOn
        // instead.
        if (!m_isDancing) Invoke("ResumeWalking", 4.5f);

        UnibusEvent.Unibus.Dispatch("HumanPood");
    }

    protected override void OnCollisionWithBullet(Projectile projectile)
    {
        if (projectile == null || m_isDead)
        {
            return;
        }

        // The held item is released first, so it does not stay parented to the hand of a dying
        // agent.
        Drop();

        UnibusEvent.Unibus.Dispatch("PlaySound", new SoundData(m_hurtSoundPack, m_transform.position));
        m_info.Note = "Shot";
        NotifyMissionSytem();
        // killedByBullet keeps the rigidbody's kinematic state and constraints. Fall plays the
        // hurt sound as well.
        Fall(true, true);
    }

    protected override void OnCollisionWithMovingObjects(Collision collision)
    {
        if (m_isDead)
        {
            return;
        }

        // Any moving-object collision is fatal, and Speed 0 stops the walking blend.
        Fall(true);
        m_animator.SetFloat(m_speed, 0f);
    }

    protected override void OnCollisionWithPlayer(Collision collision)
    {
        if (m_isDead)
        {
            return;
        }

        // Squared magnitudes avoid a square root. With the defaults 5 and 15, a relative speed of
        // 10 gives 100, which is at least 25 but below 225, so GetHit runs. A speed of 20 gives
        // 400 and a non-fatal Fall, and a speed of 4 does nothing.
        if (collision.relativeVelocity.sqrMagnitude >= m_forceToHitReaction * m_forceToHitReaction)
        {
            if (collision.relativeVelocity.sqrMagnitude >= m_forceToFall * m_forceToFall)
            {
                Fall();
            }
            else
            {
                GetHit();
            }
        }
    }

    private void PickUp(Interactible otherInteractible)
    {
        // Interact parents the item to the hand through OnPickUp, which also records it as this
        // agent's CarriedObject.
        otherInteractible.Interact(this, m_handTransform);
        otherInteractible.GetTransform().localRotation = Quaternion.identity;
    }

    private void Drop()
    {
        if (m_carriedObject == null)
        {
            return;
        }

        // OnDrop unparents the item, gives it this agent's rigidbody velocity and clears
        // m_carriedObject.
        m_carriedObject.OnDrop(this);
    }

    private void Throw()
    {
        if (m_carriedObject == null)
        {
            return;
        }

        var itemInHand = m_carriedObject;
        Drop();

        Bird bird = m_gameManager.Player;
        float birdSpeed = bird.Speed;

        Vector3 futureBirdPosition = bird.Position + (birdSpeed * bird.Rigidbody.velocity.normalized.Flatten());

        Vector3 throwingDirection = (futureBirdPosition - itemInHand.GetTransform().position).normalized;
        var distanceToPlayer = (bird.Position - itemInHand.GetTransform().position).magnitude;

        float forceValue = Mathf.Lerp(1f, m_maxThrowingForce, distanceToPlayer / 5);

        Utils.ApplyForce(throwingDirection, forceValue, ForceMode.Impulse, itemInHand.Rigidbody);
    }

    /// <summary>
    /// Waits until the end of the frame, so the animator sees the bool for one update before it is
    /// cleared.
    /// </summary>
    private IEnumerator ResetAnimatorBool(string boolName)
    {
        yield return new WaitForEndOfFrame();
        m_animator.SetBool(boolName, false);
    }

    private void Fall(bool die = false, bool killedByBullet = false)
    {
        Drop();

        // Dot of this agent's forward and the player's forward. It is positive when both face the
        // same way and negative when they face each other. It feeds ImpactDirection and picks the
        // recovery delay.
        float dot = Vector3.Dot(m_transform.forward, GameManager.Instance.Player.Transform.forward);

        m_animator.SetFloat(m_impactDirection, dot);
        m_animator.SetBool(m_fall, true);
        StartCoroutine(ResetAnimatorBool(m_fall));
        UnibusEvent.Unibus.Dispatch("PlaySound", new SoundData(m_hurtSoundPack, m_transform.position));

        if (die)
        {
            m_animator.SetBool(m_die, true);
            SpawnCoins((int)m_onDeathCoinType);

            UnibusEvent.Unibus.Dispatch("HumanKilled");

            if(m_splineWalker != null)
            {
                m_splineWalker.enabled = false;
            }

            // Bullet deaths keep the body as it was. Other deaths make it a free, unconstrained
            // physics body, which lets the explosion force in OnHitByExplosion move it.
            if (!killedByBullet)
            {
                m_rigidBody.isKinematic = false;
                m_rigidBody.constraints = RigidbodyConstraints.None;
            }
            
            // Set after all death effects, so the checks at the top of every handler stop later
            // reactions.
            m_isDead = true;
        }
        else
        {
            // A positive dot waits 9.3 seconds before ResumeWalking, and any other value waits
            // 3.5.
            if (dot > 0)
            {
                Invoke("ResumeWalking", 9.3f);
            }
            else
            {
                Invoke("ResumeWalking", 3.5f);
            }
            SpawnCoins((int)m_onFallCoinType);
            if (m_splineWalker != null) m_splineWalker.Pause();
        }
    }

    private void GetHit()
    {
        if (m_isDead)
        {
            return;
        }

        UnibusEvent.Unibus.Dispatch("PlaySound", new SoundData(m_hurtSoundPack, m_transform.position));

        m_animator.SetBool(m_hit, true);
        StartCoroutine(ResetAnimatorBool(m_hit));

        if (m_splineWalker != null) m_splineWalker.Pause();
        SpawnCoins((int)m_onHitCoinType);
        // A hit is the shortest reaction: walking resumes after 1.2 seconds.
        Invoke("ResumeWalking", 1.2f);
    }

    public override void OnHitByExplosion(float intensity, float radius, Vector3 explosionPos, float liftForce)
    {
        if (m_isDead)
        {
            return;
        }

        // Fall runs before the base call, so the rigidbody is already non-kinematic when the
        // explosion force is added. A kinematic body would ignore that force.
        Fall(true);
        base.OnHitByExplosion(intensity, radius, explosionPos, liftForce);
    }

    /// <summary>
    /// Called only by name through Invoke, so renaming it breaks every delayed resume without any
    /// compile error.
    /// </summary>
    private void ResumeWalking()
    {
        if (m_splineWalker != null)
        {
            m_splineWalker.Resume();
            m_animator.SetFloat(m_speed, 1f);
        }

        if (m_poodOn)
        {
            m_poodOn = false;
        }
    }

    private void SetRandomHumanType()
    {
        // Integer Random.Range excludes the upper bound, so the index is valid for m_meshes
        // whenever the array has entries.
        int typeIndex = UnityEngine.Random.Range(0, m_meshes.Length);

        m_humanType = (HumanType)typeIndex;

        EquipItem();
        m_info.SubCategory = Utils.UpperCaseFirst(m_humanType.ToString().ToLower());

        if (m_randomizeType && m_skinnedMeshRenderer != null)
        {
            m_skinnedMeshRenderer.sharedMesh = m_meshes[typeIndex];
        }
    }

    private void EquipItem()
    {
        // Equips only when the hand is empty and item prefabs exist. Guns are never chosen without
        // items.
        if (m_carriedObject == null && m_itemPrefabs.Length > 0)
        {
            float roll = UnityEngine.Random.Range(0f, 1f);
            // A roll at or below the gun probability picks a gun, e.g. 0.25 gives guns about a
            // quarter of the time; with no guns the items are used.
            Interactible[] pool = roll <= m_gunProbability && m_gunPrefabs.Length > 0 ? m_gunPrefabs : m_itemPrefabs;

            int randomIndex = Random.Range(0, pool.Length);

            // The item comes from the shared pooler instead of being instantiated.
            var itemInHand = (Interactible)m_gameManager.PoolerManager.GetItemFromPool(pool[randomIndex]);
            PickUp(itemInHand);
        }
    }

    private void SpawnCoins(int coinType)
    {
        if (m_objectSpawner == null)
        {
            return;
        }

        // The comparison is squared. With the default of 50 the limit is 2500, so a player 40
        // units away (1600) gets a coin and one 60 away (3600) does not.
        float sqrDistance = (m_gameManager.Player.Position - m_transform.position).sqrMagnitude;

        if (sqrDistance > m_rewardDistance * m_rewardDistance)
        {
            return;
        }

        // Always spawns one coin, of the type given by the enum's integer value.
        m_objectSpawner.SpawnPrefabs(1, coinType, true);
    }
}
