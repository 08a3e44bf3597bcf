/*
 * Coin pickup that, when m_goToPlayer is set, homes toward the player bird at an ever-growing
 * speed. On touching the player's collider layer it plays a sound, adds m_value to the bird's
 * money, and then returns to its pool or is destroyed.
 */
using UnityEngine;

public class Money : MonoBehaviour, IPoolable
{
    [SerializeField]
    private int m_value;

    [SerializeField]
    private bool m_goToPlayer = true;

    [SerializeField]
    private float m_speed = 10;

    [SerializeField]
    private SoundPack m_collectSound;

    private Bird m_playerBird;
    private Pooler m_pooler;

    private void Awake()
    {
        if (m_goToPlayer)
        {
            // Cached once, so GameManager.Instance must already exist when the coin awakes.
            m_playerBird = GameManager.Instance.Player;
        }
    }

    private void Update()
    {
        if (m_playerBird != null && m_goToPlayer)
        {
            Vector3 dir = (m_playerBird.Transform.position - transform.position).normalized;

            transform.position += dir * m_speed * Time.deltaTime;

            // Speed grows by 3 units per second, for example from 10 to 13 after one second and
            // past 100 after 30.
            m_speed += Time.deltaTime * 3f;

            if (m_speed >= 100f) return;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if(Utils.CompareLayers(other.gameObject.layer, GameManager.Instance.LayerManager.PlayerCollider))
        {
            // Searched upward because the hit collider can sit on a child of the bird.
            Bird playerBird = other.GetComponentInParent<Bird>();

            if(playerBird == null)
            {
                return;
            }

            UnibusEvent.Unibus.Dispatch("PlaySound", new SoundData(m_collectSound, transform.position));

            playerBird.AffectMoney(m_value);
            ReturnToPool();
        }
    }

    private void ReturnToPool()
    {
        if(m_pooler != null)
        {
            m_pooler.ReturnToPool(this);
        }
        else
        {
            // Coins not spawned from a pool are destroyed instead.
            Destroy(gameObject);
        }
    }

    #region Pool
    public Transform GetTransform()
    {
        return transform;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public void OnInitFromPool(Pooler ownerPool)
    {
        m_pooler = ownerPool;
        // Resets speed, so a reused coin starts slow again.
        m_speed = 10;
        gameObject.SetActive(true);
    }

    public void OnReturnToPool()
    {
        gameObject.SetActive(false);
    }
    #endregion
}
