/*
 * Fires volleys of pooled projectiles with sound, a visual effect, optional camera shake and, for
 * a bird owner, optional recoil, limited by a cooldown. Update advances a timer while it is below
 * the spawning rate. Fire does nothing until the timer reaches that rate, and resets it to zero
 * after firing. OverrideData loads new values and makes the spawner ready at once. Each projectile
 * receives this spawner in Init, and noise, strength and color are exposed through properties.
 */
using NaughtyAttributes;
using UnityEngine;

public class ProjectileSpawner : MonoBehaviour
{
    [Header("Elements")]
    [SerializeField] private Interactible m_owner;
    [SerializeField] private Interactible m_projectile;
    [SerializeField] private Transform m_shootingPoint;

    [Header("Juice")]
    [SerializeField] private SoundPack m_soundPack;
    [SerializeField] private VFXPack m_vfxPack;
    [SerializeField] private string m_vfxName = string.Empty;
    [SerializeField] private bool m_cameraShake;
    [SerializeField, ShowIf("m_cameraShake")] private CameraShakeData m_cameraShakeData;
    [SerializeField] private bool m_addRecoil;
    [SerializeField, ShowIf("m_addRecoil"), Slider(0.0f, 50.0f)] private float m_recoilForceIntensity = 1.0f;

    [Header("Parameters")]
    [SerializeField] private Data m_data;

    // Projectile properties
    private float m_noise;
    private float m_strenght = 1.0f;
    private Color m_projectileColor = Color.white;

    private float m_amountPerLoad = 1.0f;
    private float m_spawningRate = 1.0f;
    private float m_cooldown = -1.0f;
    private bool m_canShoot = true;

    private PoolerManager m_poolerManager;
    private float m_timer;
    private bool m_active = false;

    public Interactible Owner { get => m_owner; }
    public Transform ShootingPoint { get => m_shootingPoint; }
    public float Noise { get => m_noise; }
    public float Strenght { get => m_strenght; }
    public Color Color { get => m_projectileColor; }

    /// <summary>
    /// With SpawningRate 0.5, the timer needs 0.5 s of frames after a shot before Fire works again.
    /// </summary>
    private bool IsOnCooldown { get => m_timer < m_spawningRate; }

    [System.Serializable]
    public struct Data
    {
        public float Noise;
        public float Strenght;
        public float AmountPerLoad;
        public float SpawningRate;
        public Color Color;
    }

    private void Awake()
    {
        OverrideData(m_data);
    }

    private void Update()
    {
        if (IsOnCooldown)
        {
            m_timer += Time.deltaTime;
        }
    }

    public void Fire(string clipName = "")
    {
        if (IsOnCooldown)
        {
            return;
        }
            

        if (m_poolerManager == null)
            m_poolerManager = GameManager.Instance.PoolerManager;

        // The count is a float, so a fractional amount rounds up: AmountPerLoad 2.5 spawns three
        // projectiles (i = 0, 1, 2). An amount of 0 spawns none, while sound and effects still
        // play.
        for (int i = 0; i < m_amountPerLoad; i++)
        {
            Projectile projectile = m_poolerManager.GetItemFromPool(m_projectile) as Projectile;
            projectile.Init(this);
        }

        if (clipName != string.Empty)
        {
            UnibusEvent.Unibus.Dispatch("PlaySound", new SoundData(m_soundPack, clipName));
        }
        else
            UnibusEvent.Unibus.Dispatch("PlaySound", new SoundData(m_soundPack));

        UnibusEvent.Unibus.Dispatch("PlayVFX", new VFXData(m_vfxPack, m_shootingPoint.position, m_vfxName));

        if (m_cameraShake)
            GameManager.Instance.CameraController.StartCameraShake(m_cameraShakeData);

        // Recoil and the fire animation apply only when the owner's Owner is a Bird. The impulse
        // pushes the bird backward along its forward axis.
        if (m_owner.Owner is Bird)
        {
            Bird bird = (Bird)m_owner.Owner;
            bird.View.Fire();
            if (m_addRecoil)
                Utils.ApplyForce(-bird.Transform.forward, m_recoilForceIntensity, ForceMode.Impulse, bird.Rigidbody, true, false);
        }
           

        m_timer = 0.0f;
    }

    public void OverrideData(Data newData)
    {
        m_noise = newData.Noise;
        m_strenght = newData.Strenght;
        m_amountPerLoad = newData.AmountPerLoad;
        m_spawningRate = newData.SpawningRate;
        m_projectileColor = newData.Color;
        // Setting the timer equal to the rate ends any cooldown, so the next Fire succeeds.
        m_timer = m_spawningRate;
    }
}
