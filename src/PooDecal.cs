/*
 * Pooled decal that fades from opaque white to fully transparent over its display time and then
 * returns itself to its pool. The pool activates it and records itself as owner through
 * OnInitFromPool, and deactivates it through OnReturnToPool. Being disabled in any other way also
 * hands it back to the pool.
 */
using Randomizer;
using UnityEngine;

public class PooDecal : MonoBehaviour, IPoolable
{
    #region Inspector values
    [SerializeField]
    private MeshRenderer m_mesh;

    [SerializeField, Range(0,20)]
    private float m_displayTime = 5f;
    #endregion
    #region Private values
    /// <summary>
    /// Cached in Awake and exposed through Transform and GetTransform so callers can place the
    /// decal.
    /// </summary>
    private Transform m_transform;
    private Pooler m_pooler;
    private float m_timer = 0f;
    private Color m_initialColor = Color.white;
    private Color m_finalColor = new Color(1,1,1,0);
	#endregion

	#region Properties
	public Transform Transform
    {
        get { return m_transform; }
        set { m_transform = value; }
    }
    #endregion

    #region MonoBehaviour API
    void Awake()
    {
        m_transform = transform;
    }

    void Update()
    {
        m_timer += Time.deltaTime;
        // Example: with a display time of 5 and a timer of 2.5, the alpha is 0.5.
        m_mesh.material.color = Color.Lerp(m_initialColor, m_finalColor, m_timer / m_displayTime);

        if (m_timer >= m_displayTime)
        {
            m_timer = 0f;
            ReturnToPool();
        }
    }

    public void OnDisable()
    {
        // Covers deactivation that did not come from the pool.
        ReturnToPool();
    }

    public void ReturnToPool()
    {
        // The pooler is set only by OnInitFromPool, so a decal that was never taken from a pool
        // does nothing here.
        if (m_pooler != null)
            m_pooler.ReturnToPool(this);
    }

    public void OnInitFromPool(Pooler ownerPool)
    {
        gameObject.SetActive(true);
        m_pooler = ownerPool;
        // A decal disabled mid-fade starts its fade over.
        m_timer = 0f;
    }


    public void OnReturnToPool()
    {
        gameObject.SetActive(false);
    }

    #endregion

    #region Interface implementation
    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public Transform GetTransform()
    {
        return m_transform;
    }
    #endregion
}
