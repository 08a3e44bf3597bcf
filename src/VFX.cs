/*
 * Pooled particle effect. Awake caches every child particle system, and Play starts them all. For
 * non-looping packs, Play schedules Stop after the first system's duration. Stop returns the
 * effect to its pooler at most once per use, and OnInitFromPool resets that guard.
 */
using UnityEngine;

public class VFX : MonoBehaviour, IPoolable
{
    ParticleSystem[] m_particleSystems;
    private Pooler m_pooler;
    private bool m_returnedToPool = false;

    #region Unity methods

    private void Awake()
    {
        m_particleSystems = GetComponentsInChildren<ParticleSystem>();
    }

    #endregion

    #region VFX

    public void Play(VFXData vfxData)
    {
        foreach (var particleSystem in m_particleSystems)
        {
            particleSystem.Play();
        }

        if (!vfxData.VFXPack.Loop)
        {
            // Only the first particle system's duration sets the lifetime.
            Invoke(nameof(Stop), m_particleSystems[0].main.duration);
        }
    }

    #endregion

    #region IPoolable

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
        gameObject.SetActive(true);
        // Keeps the first pooler it was given.
        if(m_pooler == null)
        {
            m_pooler = ownerPool;
        }
        m_returnedToPool = false;
    }

    public void OnReturnToPool()
    {
        // A VFX stopped early must not be stopped again by its pending timed stop once reused.
        CancelInvoke(nameof(Stop));
        if(gameObject != null && gameObject.activeInHierarchy)
        {
            gameObject.SetActive(false);
        }
    }

    public void Stop()
    {
        if (m_pooler == null) return;
        // The flag stops a repeated Stop from returning the same instance twice.
        if(!m_returnedToPool)
        {
            m_pooler.ReturnToPool(this);
            m_returnedToPool = true;
        }
    }

    #endregion
}
