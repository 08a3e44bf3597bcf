/*
 * Drives the player's bird: it exposes its movement, ground, interaction and view components,
 * gates every input read on PlayerInputEnable, and keeps a stomach fill value and a money count.
 * Init has to run with a GameManager before Update or the input properties are read, because the
 * input manager and camera controller come from it. Food raises the stomach through the
 * "FoodEaten" event, and pooing drains it while the trigger reads down. Landing empty starts a
 * timed refill, and any change made through AffectFoodEaten cancels that refill. A full stomach
 * and any money change are broadcast as Unibus events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;

public class Bird : Interactible
{
    [Header("Components")]
    [SerializeField] private View m_view = null;
    [SerializeField] private ProjectileSpawner m_pooSpawner = null;

    [Header("Movement")]
    [SerializeField] private RotationMovement m_rotationMovement = null;
    [SerializeField] private ThrustForces m_thrustForces = null;
    [SerializeField] private DragMovement m_dragMovement = null;
    [SerializeField] private GroundDetector m_groundDetector = null;
    [SerializeField] private LiftForce m_liftForce = null;
    [SerializeField] private LockUpVector m_groundCamTarget = null;
    [SerializeField] private Collider m_collisionCollider = null;
    [SerializeField] private PhysicMaterial m_inAirPhysicsMaterial = null;
    [SerializeField] private AccessorySlot m_accessorySlot = null;

    [Header("Interaction")]
    [SerializeField] private InteractionHandler m_interactionHandler = null;
    [SerializeField] private Transform m_attachPoint = null;

    [Header("Stomach Fullness")]
    [SerializeField][Slider(0, 1000)] private float m_stomachCapacity = 100;
    /// <summary>
    /// Fraction of capacity that the refill restores: with capacity 100 and ratio 0.15, the refill
    /// climbs to 15.
    /// </summary>
    [SerializeField][Slider(0, 1)] private float m_recoveryRatio = 0.15f;
    /// <summary>
    /// Seconds waited after landing before the refill starts rising.
    /// </summary>
    [SerializeField][Slider(0, 10)] private float m_recoveryDelay = 1;
    /// <summary>
    /// Seconds over which the refill lerps from 0 up to its target.
    /// </summary>
    [SerializeField][Slider(0, 10)]private float m_recoveryDuration = 2;

    [Header("Collision Feedback")]
    [SerializeField][Slider(0, 100)] private float m_minCollisionImpactForCamShake = 15;

    [Header("Sound")]
    [SerializeField] private SoundPack m_wingFlapSound = null;
    [SerializeField] private SoundPack m_singSoundPack = null;

    [Header("Money")]
    [SerializeField][Slider(0, 100000)] private int m_initialMoney = 15;              

    /// <summary>
    /// AffectFoodEaten keeps this in 0..capacity; the refill coroutine and the FoodEaten setter
    /// write it directly.
    /// </summary>
    private float m_foodEaten = 0;
    private int m_currentMoney = 0;
    private InputManager m_inputManager;
    private CameraController m_cameraController;
    /// <summary>
    /// Handle of the running refill, or null when none has been started; OnLand checks it and
    /// AffectFoodEaten stops it.
    /// </summary>
    private Coroutine m_recoverFoodCoroutine;

    #region Public properties

    public View View => m_view;
    public ProjectileSpawner PooSpawner => m_pooSpawner;
    public LockUpVector GroundCamTarget => m_groundCamTarget;
    public AccessorySlot AccessorySlot => m_accessorySlot;

    public RotationMovement RotationMovement => m_rotationMovement;
    public ThrustForces ThrustForces => m_thrustForces;
    public DragMovement DragMovement => m_dragMovement;
    public GroundDetector GroundDetector => m_groundDetector;
    public LiftForce LiftForce => m_liftForce;
    public Transform Transform => m_transform;
    public Vector3 Position => m_transform.position;
    public bool IsOnGround => m_groundDetector.IsOnGround;
    /// <summary>
    /// Signed forward component of velocity, so it is negative while the bird moves backward.
    /// </summary>
    public float Speed => Vector3.Dot(Rigidbody.velocity,transform.forward); 
    public InteractionHandler InteractionHandler => m_interactionHandler;
    public Transform AttachPoint => m_attachPoint;

    public float StomachCapacity => m_stomachCapacity;
    public SoundPack WingFlapSound => m_wingFlapSound;
    public SoundPack SingSoundpack => m_singSoundPack;

    public float FoodEaten { get => m_foodEaten; set => m_foodEaten = value; }
    /// <summary>
    /// Eaten over capacity: 50 of 100 gives 0.5.
    /// </summary>
    public float StomachFullnessRatio => m_foodEaten / m_stomachCapacity;
    public bool HasFoodInStomach => m_foodEaten > 0;
    public int InitialMoney => m_initialMoney;
    public int CurrentMoney => m_currentMoney;

    public bool WingFlapPressed => m_inputManager.AButtonDown && m_inputManager.PlayerInputEnable;
    public bool WingFlapReleased => m_inputManager.AButtonUp && m_inputManager.PlayerInputEnable;
    public bool IsWingFlapping => m_inputManager.AButtonHeld && m_inputManager.PlayerInputEnable;
    public bool Brake => m_inputManager.BButtonDown && m_inputManager.PlayerInputEnable;
    public bool BrakeRelease => m_inputManager.BButtonUp && m_inputManager.PlayerInputEnable;
    public bool IsBraking => m_inputManager.BButtonHeld && m_inputManager.PlayerInputEnable;
    public bool InteractPressed => m_inputManager.XButtonDown && m_inputManager.PlayerInputEnable;
    public bool InteractRelease => m_inputManager.XButtonUp && m_inputManager.PlayerInputEnable;
    public bool Interacting => m_inputManager.XButtonHeld && m_inputManager.PlayerInputEnable;
    /// <summary>
    /// IsPooing and IsUsingItem read the same trigger; whether something is carried decides which
    /// one is true.
    /// </summary>
    public bool IsPooing => m_inputManager.RightTriggerDown && m_inputManager.PlayerInputEnable && m_carriedObject == null;
    public bool IsUsingItem => m_inputManager.RightTriggerDown && m_inputManager.PlayerInputEnable && m_carriedObject != null;
    /// <summary>
    /// Returns 0 while player input is disabled, so steering stops along with the buttons.
    /// </summary>
    public float VerticalMovement => !m_inputManager.PlayerInputEnable ? 0 : m_inputManager.LeftStickVerticalAxis;
    public float HorizontalMovement => !m_inputManager.PlayerInputEnable ? 0 : m_inputManager.LeftStickHorizontalAxis;

    public GameManager GameManager { get => m_gameManager; set => m_gameManager = value; }

    public InputManager InputManager => m_inputManager;
    public CameraController CameraController => m_cameraController;

    #endregion

    #region Unity methods

    public override void OnStart()
    {
        base.OnStart();
        // Subscribes OnFoodEaten to the "FoodEaten" event, which carries the eaten Interactible,
        // for as long as the bird exists.
        this.BindUntilDestroy<Interactible>("FoodEaten", OnFoodEaten);
    }

    /// <summary>
    /// Caches the managers the input and camera properties depend on, then initialises the
    /// components that need them.
    /// </summary>
    public void Init(GameManager gameManager)
    {
        m_gameManager = gameManager;
        m_inputManager = m_gameManager.InputManager;
        m_cameraController = m_gameManager.CameraController;
        m_rotationMovement.Init();
        m_groundDetector.Init();
        m_interactionHandler.Init();
    }

    private void Update()
    {
        // An empty stomach makes the poo trigger do nothing.
        if (!HasFoodInStomach) return;
        if(IsPooing)
        {
            m_pooSpawner.Fire();
            // Each frame the trigger reads down drains deltaTime, so a stomach holding 3 lasts
            // about 3 seconds of pooing.
            AffectFoodEaten(-Time.deltaTime);
        }
    }

    #endregion

    #region Public methods

    public void Stop()
    {
        m_rigidBody.velocity = Vector3.zero;
    }

    public void OnTakeOff()
    {
        m_view.OnTakeOff();
        m_cameraController.OnTakeOff();
        // Swaps in the airborne physics material; OnLand sets it back to null so the collider uses
        // the default.
        m_collisionCollider.material = m_inAirPhysicsMaterial;
    }

    public void OnLand()
    {
        Stop();
        m_view.OnLand();
        m_cameraController.OnLand();
        m_collisionCollider.material = null;

        // Landing empty starts a slow refill so the bird can poo again, unless one is running.
        if(!HasFoodInStomach && m_recoverFoodCoroutine == null)
        {
            m_recoverFoodCoroutine = StartCoroutine(RecoverFoodEaten());
        }
    }

    private void OnFoodEaten(Interactible food)
    {
        // Routes through AffectFoodEaten so that eating also cancels a running refill and is
        // clamped.
        AffectFoodEaten(food.FoodValue);
    }

    private void AffectFoodEaten(float foodValue)
    {
        // Stopping the refill first keeps its lerp from overwriting the value set below on later
        // frames.
        if (m_recoverFoodCoroutine != null)
        {
            StopCoroutine(m_recoverFoodCoroutine);
            m_recoverFoodCoroutine = null;
        }
        m_foodEaten += foodValue;
        // Clamping makes the full check exact: capacity 100, eaten 95, plus 10 gives 100, which
        // dispatches "FullStomach".
        m_foodEaten = Mathf.Clamp(m_foodEaten, 0, m_stomachCapacity);
        //if the bird has eaten all the food possible, food storage area is therefore full
        if (m_foodEaten == m_stomachCapacity)
        {
            UnibusEvent.Unibus.Dispatch("FullStomach");
        }
    }

    public float GetSpeedRatio()
    {
        // The reference speed switches with ground contact; speed 6 against a terminal of 12 gives
        // 0.5, and backward speed clamps to 0.
        float terminalSpeed = !IsOnGround ? ThrustForces.TerminalInAirVelocity : ThrustForces.TerminalGroundVelocity;
        return Mathf.Clamp01(Speed / terminalSpeed);
    }

    #endregion

    #region Private methods
    private IEnumerator RecoverFoodEaten()
    {
        // Waits m_recoveryDelay seconds before the value starts rising.
        yield return new WaitForSeconds(m_recoveryDelay);
        float timer = 0;
        float amountToRecover = m_recoveryRatio * m_stomachCapacity;
        while(timer< m_recoveryDuration)
        {
            timer += Time.deltaTime;
            // Lerps from 0 rather than from the current value: with target 15 and duration 2, the
            // value is 7.5 at timer 1.
            m_foodEaten = Mathf.Lerp(0,amountToRecover, timer/m_recoveryDuration);
            yield return null;
        }
    }

    protected override void OnCollisionWithEnvironment(Collision collision)
    {
        // Contacts with the ground layer produce no hit feedback.
        if(Utils.CompareLayers(collision.gameObject.layer, m_gameManager.LayerManager.Ground)) { return; }
        if(collision.relativeVelocity.sqrMagnitude > m_minCollisionImpactForCamShake*m_minCollisionImpactForCamShake)
        {
            // Shake strength is the impact speed itself, so harder hits shake more.
            m_gameManager.CameraController.StartCameraShake(new CameraShakeData(0.1f, collision.relativeVelocity.magnitude, 0.25f));
            m_liftForce.HitEnvironment = true;
            m_view.OnHit();
            // Passes the first contact's normal to ApplyForce with 0.5 and Impulse mode on the
            // bird's rigidbody.
            collision.contacts[0].normal.ApplyForce(0.5f, ForceMode.Impulse, m_rigidBody); 
        }
    }

    public void Teleport(Transform location)
    {
        // Moves the transform directly and leaves the rigidbody's velocity as it is.
        m_transform.position = location.position;
        m_transform.rotation = location.rotation;
    }

    public override void OnHitByExplosion(float intensity, float radius, Vector3 explosionPos, float liftForce)
    {
        base.OnHitByExplosion(intensity, radius, explosionPos, liftForce);
        // Explosion shake strength uses the blast radius after the base reaction.
        m_gameManager.CameraController.StartCameraShake(new CameraShakeData(0.1f, radius, 0.25f));
    }

    #endregion

    #region Money

    public void AffectMoney(int amount)
    {
        // A change that would drop money below zero is ignored and no event is sent: with 10
        // money, -15 does nothing.
        if (m_currentMoney + amount < 0)
        {
            return;
        }
        m_currentMoney += amount;
        UnibusEvent.Unibus.Dispatch("UpdateMoney", amount);
        // Fires only when the total lands exactly on 1000; a change that jumps past it does not
        // fire.
        if(m_currentMoney == 1000)
        { 
            UnibusEvent.Unibus.Dispatch("ThousandCoins"); 
        }
    }
    #endregion

    #region Interaction

    public void Interact(Interactible interactible)
    {
        // Gives the interactible the bird and its attach point, then plays the pickup view
        // feedback.
        interactible.Interact(this, m_attachPoint);
        m_view.OnPickUp();
    }

    #endregion
}
