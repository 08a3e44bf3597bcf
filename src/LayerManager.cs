/*
 * Holds one shared set of layer masks, filled in the Inspector, for ground, interaction, landing,
 * boundaries, moving objects, the player collider and projectiles. Each mask is exposed only
 * through a read-only property, so other code can read the masks but cannot replace them at run
 * time.
 */
using UnityEngine;

public class LayerManager : MonoBehaviour
{
    [SerializeField]
    LayerMask m_ground;

    [SerializeField]
    LayerMask m_interaction;

    [SerializeField]
    LayerMask m_landable;

    [SerializeField]
    LayerMask m_boundary;

    [SerializeField]
    LayerMask m_movingObjects;

    [SerializeField]
    LayerMask m_playerCollider;

    [SerializeField]
    LayerMask m_projectile;

    #region Accessors
    /// <summary>
    /// The properties only read the serialized fields, so a mask changes only through the Inspector
    /// or serialized data.
    /// </summary>
    public LayerMask Ground
    {
        get
        {
            return m_ground;
        }
    }

    public LayerMask Interaction
    {
        get
        {
            return m_interaction;
        }
    }

    public LayerMask Landable
    {
        get
        {
            return m_landable;
        }
    }

    public LayerMask Boundary
    {
        get
        {
            return m_boundary;
        }
    }

    public LayerMask MovingObjects
    {
        get
        {
            return m_movingObjects;
        }
    }

    public LayerMask PlayerCollider
    {
        get
        {
            return m_playerCollider;
        }
    }

    public LayerMask Projectile
    {
        get
        {
            return m_projectile;
        }
    }
    #endregion
}
