/*
 * Base behaviour for world objects that the player or agents can touch. It routes collisions by
 * layer and by the m_collideWith flags to virtual handlers, carries and drops transportable
 * objects, consumes eatable ones, tracks health and plugs into the pooler. Subclasses override the
 * OnCollisionWith handlers, OnStart and OnDeath. Game-wide effects go out as Unibus events such as
 * PlaySound, FoodEaten and MissionNotification.
 */
using UnityEngine;
using NaughtyAttributes;

public class Interactible : MonoBehaviour, IPoolable
{
    [Header("Data")]
    [SerializeField]
    protected ObjectInfo m_info;

    [ShowIf("m_isAllowed"), SerializeField]
    protected bool m_isTransportable;

    [SerializeField]
    protected Rigidbody m_rigidBody;

    [ShowIf("m_isTransportable"), SerializeField]
    protected bool m_disableColliderWhenCarried;

    [ShowIf("m_isTransportable"), SerializeField]
    protected bool m_alignToAttachPoint;

    [SerializeField]
    protected GameObject m_collider;

    [ShowIf("m_isAllowed"), SerializeField]
    protected bool m_isEatable;

    protected bool m_isCarried;
    /// <summary>
    /// The object this one currently holds. The held object's OnPickUp writes it and its OnDrop
    /// clears it.
    /// </summary>
    protected Interactible m_carriedObject;
    protected bool m_highlighted;
    
    [Header("Interaction")]
    [SerializeField]
    protected bool m_isAllowed = true;

    [ShowIf("m_isTransportable"), SerializeField]
    protected Vector3 m_offset = Vector3.zero;

    [ShowIf("m_isEatable"), SerializeField, Slider(0f, 100f)]
    protected float m_foodValue = 10f;

    [ShowIf("m_isAllowed"), SerializeField]
    private ActivationType m_activationType = ActivationType.ON_TRIGGER;

    [Header("VFX")]
    [SerializeField]
    private VFXPack m_highlightVFX;

    [Header("Sounds")]
    [SerializeField]
    private SoundPack m_onInteractSoundPack;

    [ShowIf("m_isTransportable"), SerializeField]
    private SoundPack m_onDropSoundPack;
    
    [Header("Animation")]
    [SerializeField]
    protected Animator m_animator;

    [Header("Navigation")]
    [SerializeField]
    private bool m_spawnedOnSpline;

    [ShowIf("m_spawnedOnSpline"), SerializeField]
    protected SplineWalker m_splineWalker;

    [Header("Collisions")]
    [SerializeField, EnumFlag]
    protected Category m_collideWith;

    [SerializeField, Range(0f, 100f)]
    protected float m_maxHealth = 100f;

    protected GameManager m_gameManager;
    protected Transform m_transform;

    /// <summary>
    /// Set by OnInitFromPool. It is null for scene objects, which ReturnToPool then just
    /// deactivates.
    /// </summary>
    public Pooler m_pooler;

    [HideInInspector]
    public Interactible Owner;

    private VFXData m_highlightVFXData;
    private float m_mass;
    protected bool m_isSolved;
    private bool m_isUsed;
    protected float m_health;

    public ObjectInfo Info { get { return m_info; } }
    public bool IsAllowed { get { return m_isAllowed; } }
    public bool IsTransportable { get { return m_isTransportable; } }
    public Rigidbody Rigidbody { get { return m_rigidBody; } set { m_rigidBody = value; } }
    public bool DisableColliderWhenCarried { get { return m_disableColliderWhenCarried; } }
    public Vector3 Offset { get { return m_offset; } }
    public GameObject Collider { get { return m_collider; } }
    public bool IsEatable { get { return m_isEatable; } }
    public float FoodValue { get { return m_foodValue; } }
    public ActivationType ActivationType { get { return m_activationType; } set { m_activationType = value; } }
    public bool IsCarried { get { return m_isCarried; } }
    public Interactible CarriedObject { get { return m_carriedObject; } set { m_carriedObject = value; } }
    public bool Highlighted { get { return m_highlighted; } set { m_highlighted = value; } }
    public Animator Animator { get { return m_animator; } set { m_animator = value; } }
    public SplineWalker SplineWalker { get { return m_splineWalker; } }
    /// <summary>
    /// Derived from health: ApplyDamage lowers it, and Awake and OnInitFromPool restore full
    /// health.
    /// </summary>
    public bool IsDead { get { return m_health <= 0f; } }
    public float HealthRatio { get { return m_health / m_maxHealth; } }

    protected virtual void Awake()
    {
        m_transform = transform;

        if(m_rigidBody == null)
        {
            m_rigidBody = GetComponent<Rigidbody>();
        }
        // Objects placed on a spline are not bound to ScenesLoaded, so they get no OnStart along
        // this path.
        if (!m_spawnedOnSpline)
        {
            this.BindUntilDestroy("ScenesLoaded", OnScenesLoaded);
        }
        
        m_health = m_maxHealth;
    }

    private void OnScenesLoaded()
    {
        OnStart();
    }

    /// <summary>
    /// Subclasses call base first, so m_gameManager is set before their own setup.
    /// </summary>
    public virtual void OnStart()
    {
        m_gameManager = GameManager.Instance;
    }

    public virtual void Interact(Interactible interactible, Transform pickUpPoint)
    {
        // A disallowed or already carried object ignores every interaction.
        if(!m_isAllowed || m_isCarried)
        {
            return;
        }

        // Only a Bird plays the interact sound, so agents equipping items stay silent.
        if(interactible is Bird)
        {
            UnibusEvent.Unibus.Dispatch("PlaySound", new SoundData(m_onInteractSoundPack, m_transform.position));
        }

        if(m_isTransportable && !m_isEatable)
        {
            OnPickUp(interactible, pickUpPoint);
        }
        else if(m_isEatable && !m_isTransportable)
        {
            UnibusEvent.Unibus.Dispatch("FoodEaten", this);
            NotifyMissionSytem();

            if (m_highlighted) ToggleHighlight(false);

            // The object goes back to the pool only after its events are dispatched, so listeners
            // still receive an active object.
            ReturnToPool();
        }
    }

    private void OnPickUp(Interactible interactible, Transform pickUpPoint)
    {
        if (m_rigidBody != null)
        {
            // Gravity is off and all motion frozen, so the body stays at the attach point while
            // parented instead of falling away.
            m_rigidBody.useGravity = false;
            m_rigidBody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
        }
        if (m_disableColliderWhenCarried) m_collider.SetActive(false);
        if (m_highlighted) ToggleHighlight(false);

        interactible.CarriedObject = this;
        if(Owner == null)
        {
            Owner = interactible;
        }

        m_transform.SetParent(pickUpPoint);
        // m_offset is applied in the attach point's local space.
        m_transform.localPosition = Vector3.zero + m_offset;
        if (m_alignToAttachPoint) m_transform.localRotation = Quaternion.identity;

        m_isCarried = true;
    }

    public virtual void OnDrop(Interactible interactible)
    {
        // The carrier passed in must have a rigidbody whenever this object has one. Its velocity
        // is copied so the released object keeps the carrier's motion.
        if (m_disableColliderWhenCarried) m_collider.SetActive(true);
        if(m_rigidBody != null)
        {
            m_rigidBody.useGravity = true;
            m_rigidBody.constraints = RigidbodyConstraints.None;
            m_rigidBody.velocity = interactible.Rigidbody.velocity;
        }

        // Clears the carrier's reference, so a later Drop on that carrier finds nothing to
        // release.
        interactible.CarriedObject = null;
        Owner = null;

        m_transform.SetParent(null);

        m_isCarried = false;

        // The drop sound is sent without a position.
        UnibusEvent.Unibus.Dispatch("PlaySound", new SoundData(m_onDropSoundPack));
    }

    public virtual void OnStartUsage()
    {

    }

    public virtual void OnUsage()
    {

    }

    public virtual void OnStopUsage()
    {
        // ObjectUsed goes out once per pool lifetime, and OnInitFromPool clears m_isUsed.
        if(m_isUsed)
        {
            return;
        }

        UnibusEvent.Unibus.Dispatch("ObjectUsed", this);
        m_isUsed = true;
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Objects whose health is gone ignore all collisions.
        if (IsDead) return;

        // Collisions can arrive before OnStart or OnInitFromPool set the manager, so it is fetched
        // lazily. Without a manager nothing is routed.
        if (m_gameManager == null)
        {
            m_gameManager = GameManager.Instance;

            if(m_gameManager == null)
            {
                return;
            }
        }

        // Moving objects are handled only when their layer is also in the Landable mask. Matching
        // them returns early and skips the projectile and player checks.
        if (m_collideWith.HasFlag(Category.ENVIRONMENT) && Utils.CompareLayers(collision.gameObject.layer, m_gameManager.LayerManager.Landable))
        {
            if(Utils.CompareLayers(collision.gameObject.layer, m_gameManager.LayerManager.MovingObjects))
            {
                OnCollisionWithMovingObjects(collision);
                return;
            }
            else
            {
                OnCollisionWithEnvironment(collision);
            }
        }

        // Projectile and player are exclusive: a layer that matches the projectile mask never
        // reaches the player check.
        if (m_collideWith.HasFlag(Category.PROJECTILE) && Utils.CompareLayers(collision.gameObject.layer, m_gameManager.LayerManager.Projectile))
        {
            Projectile projectile = collision.gameObject.GetComponent<Projectile>();

            if (projectile == null)
            {
                Debug.Log("projectile is null");
                return;
            }

            // IsPoo splits droppings from bullets, which both carry a Projectile component.
            if (projectile.IsPoo)
            {
                OnCollisionWithPoo();
            }
            else
            {
                OnCollisionWithBullet(projectile);
            }
        }
        else if (m_collideWith.HasFlag(Category.PLAYER) && Utils.CompareLayers(collision.gameObject.layer, m_gameManager.LayerManager.PlayerCollider))
        {
            OnCollisionWithPlayer(collision);
        }
    }

    /// <summary>
    /// Empty hooks. Agent overrides every one except the environment hook.
    /// </summary>
    protected virtual void OnCollisionWithPoo()
    {

    }

    protected virtual void OnCollisionWithBullet(Projectile projectile)
    {

    }

    protected virtual void OnCollisionWithEnvironment(Collision collision)
    {
        
    }

    protected virtual void OnCollisionWithPlayer(Collision collision)
    {
        
    }

    protected virtual void OnCollisionWithMovingObjects(Collision collision)
    {

    }

    protected virtual void NotifyMissionSytem()
    {
        // Agent sets m_info.Note before each call, so listeners can tell why the object was
        // reported.
        UnibusEvent.Unibus.Dispatch("MissionNotification", this);
    }

    public virtual void ToggleInteractible()
    {
        m_isAllowed = !m_isAllowed;
    }

    public virtual void ToggleHighlight(bool toggle)
    {
        // With no VFX pack the call does nothing, and m_highlighted keeps its value.
        if (m_highlightVFX == null) return;

        if (toggle)
        {
            // VFX data is built only on the change from off to on. Repeated on calls dispatch
            // PlayVFX again with the same data.
            if (!m_highlighted)
            {
                m_highlightVFXData = new VFXData(m_highlightVFX, Vector3.zero, m_transform);
            }

            UnibusEvent.Unibus.Dispatch("PlayVFX", m_highlightVFXData);
            m_highlighted = true;
        }
        else
        {
            UnibusEvent.Unibus.Dispatch("StopVFX", m_highlightVFXData);
            // Reset after StopVFX, so the next on call builds it again.
            m_highlightVFXData.Reset();
            m_highlighted = false;
        }
    }

    public virtual void ApplyDamage(float damage)
    {
        if(IsDead)
        {
            return;
        }

        // Example: an object with 100 health takes 60 damage twice, going to 40 then -20. OnDeath
        // runs on the second call, and later calls return at the IsDead check.
        m_health -= damage;

        if (m_health <= 0f)
        {
            OnDeath();
        }
    }

    protected virtual void OnDeath()
    {
        // The default death only dispatches VehicleDestroyed, and subclasses override it to change
        // this.
        UnibusEvent.Unibus.Dispatch("VehicleDestroyed");
    }

    public virtual void OnHitByExplosion(float intensity, float radius, Vector3 explosionPos, float liftForce)
    {
        if (m_rigidBody != null)
        {
            // Explosion force only moves non-kinematic bodies, which is why Agent makes its body
            // dynamic first.
            m_rigidBody.AddExplosionForce(intensity, explosionPos, radius, liftForce);
        }
    }

    public Transform GetTransform()
    {
        return m_transform;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public virtual void OnInitFromPool(Pooler ownerPool)
    {
        // Resets per-use state, so a reused instance starts with full health and can report
        // ObjectUsed again.
        m_health = m_maxHealth;

        m_pooler = ownerPool;
        gameObject.SetActive(true);

        m_isSolved = false;
        m_isUsed = false;

        if (m_gameManager == null)
        {
            m_gameManager = GameManager.Instance;
        }
    }

    public void OnReturnToPool()
    {
        gameObject.SetActive(false);
    }

    public void ReturnToPool()
    {
        // If the player bird sits under an environment object's hierarchy, it is unparented first,
        // so deactivating this object does not deactivate the player.
        if (m_info.Category == Category.ENVIRONMENT && GetComponentInChildren<Bird>() != null)
        {
            m_gameManager.Player.Transform.SetParent(null);
        }
        
        if (m_pooler != null)
        {
            m_pooler.ReturnToPool(this);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}

/// <summary>
/// Serializable descriptor sent with mission and food events. Category and subcategory classify the
/// object, Note carries the latest event tag such as Poo or Shot, and Amount is set in the
/// inspector and read-only in code.
/// </summary>
[System.Serializable]
public class ObjectInfo
{
    [SerializeField]
    private Category m_category = Category.FOOD;

    [SerializeField]
    private string m_subCategory = string.Empty;

    [SerializeField]
    private int m_amount = 1;

    [SerializeField]
    private string m_note = string.Empty;

    public Category Category { get { return m_category; } set { m_category = value; } }
    public string SubCategory { get { return m_subCategory; } set { m_subCategory = value; } }
    public int Amount { get { return m_amount; } }
    public string Note { get { return m_note; } set { m_note = value; } }
}
