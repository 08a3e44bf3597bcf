/*
 * Builds one Pooler for each poolable prefab and each VFX in the packs, keyed by the prefab's
 * IPoolable component. Callers get items through GetItemFromPool overloads that return null when
 * no pool matches. Init must run before the IPoolable and VFX overloads, which read the dictionary
 * it creates. Init also loads each accessory's unlock state from the saving manager and binds the
 * unlock event that marks and saves an accessory.
 */
using System;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

[Serializable]
public class PoolerManager : MonoBehaviour
{
    [SerializeField]
    private GameObject[]                    m_poolablesPrefabs;
    [SerializeField] [ReorderableList]
    private VFXPack[]                       m_vfxPacks;
    [SerializeField] [ReorderableList]
    private Accessory[]                     m_accessories;

    public GameObject[] PoolablesPrefabs { get { return m_poolablesPrefabs; } }
    public VFXPack[] VFXPacks { get { return m_vfxPacks; } }
    public Accessory[] Accessories { get { return m_accessories; } }
    
    /// <summary>
    /// Keys are the prefab components themselves, so a lookup succeeds only when given that same
    /// prefab component, not a spawned copy.
    /// </summary>
    private Dictionary<IPoolable, Pooler>   m_poolers;

    public void Init()
    {
        m_poolers = new Dictionary<IPoolable, Pooler>();
        for(int i = 0; i < m_poolablesPrefabs.Length; i++)
        {
            // Each listed prefab must carry an IPoolable component, and its pool keeps five items
            // ready.
            var prefab = m_poolablesPrefabs[i].GetComponent<IPoolable>();
            var pooler = new Pooler(prefab, 5);
            pooler.Initialize(this);
            // Add throws if the same prefab appears twice in the list.
            m_poolers.Add(prefab, pooler);
        }

        for (int i = 0; i < m_vfxPacks.Length; i++)
        {
            for (int j = 0; j < m_vfxPacks[i].VFXInfo.Length; j++)
            {
                VFX vfx = m_vfxPacks[i].VFXInfo[j].Vfx;
                // VFX pools start empty and create items only on first request.
                var pooler = new Pooler(vfx);
                pooler.Initialize(this);
                // A VFX listed in more than one pack makes this Add throw.
                m_poolers.Add(vfx, pooler);
            }
        }
        this.BindUntilDestroy<Accessory>("AccessoryUnlock", OnAccessoryUnlocked);
        SetAccessoryFromSaveData();
    }

    public IPoolable GetItemFromPool(GameObject aPrefab)
    {
        if (aPrefab == null)
        {
            return null;
        }
        
        IPoolable poolable = aPrefab.GetComponent<IPoolable>();
        // Returns null before Init has run or for prefabs not registered or without an IPoolable,
        // letting callers fall back to Instantiate.
        if (m_poolers != null && poolable != null && m_poolers.ContainsKey(poolable))
        {
            return m_poolers[poolable].GetItemFromPool(this);
        }
        return null;
    }

    public IPoolable GetItemFromPool(IPoolable poolable)
    {
        if (poolable == null)
        {
            return null;
        }
        
        if (m_poolers.ContainsKey(poolable))
        {
            return m_poolers[poolable].GetItemFromPool(this);
        }
        return null;
    }

    public IPoolable GetItemFromPool(VFX aVfxPrefab)
    {
        // Confirms the VFX belongs to one of the packs, logging when it does not.
        var prefab = GetPrefab(aVfxPrefab);
        if (prefab == null)
        {
            return null;
        }
        if (m_poolers.ContainsKey(prefab))
            return m_poolers[prefab].GetItemFromPool(this);
        return null;
    }

    private GameObject GetPrefab(GameObject aPrefab)
    {
        for (int i = 0; i < m_poolablesPrefabs.Length; i++)
        {
            if (ReferenceEquals(m_poolablesPrefabs[i], aPrefab))
            {
                return m_poolablesPrefabs[i];
            }
        }
        Debug.Log(aPrefab.name + " is not in the list of poolable");
        return null;
    }
    
    private VFX GetPrefab(VFX aVfxPrefab)
    {
        for (int i = 0; i < m_vfxPacks.Length; i++)
        {
            for (int j = 0; j < m_vfxPacks[i].VFXInfo.Length; j++)
            {
                if (m_vfxPacks[i].VFXInfo[j].Vfx == aVfxPrefab)
                {
                    return m_vfxPacks[i].VFXInfo[j].Vfx;
                }
            }
        }
        Debug.Log("This prefab is not in the list of poolable", gameObject);
        return null;
    }

    public IPoolable CreateItem(IPoolable poolableItem)
    {
        // Instantiating a component clones its whole GameObject and returns the clone's matching
        // component, here at the origin with no rotation, which is then cast back to IPoolable.
        return Instantiate(poolableItem as UnityEngine.Object, Vector3.zero, Quaternion.identity) as IPoolable;
    }

    void OnAccessoryUnlocked(Accessory unlockedAccessory)
    {
        foreach (var accessory in m_accessories)
        {
            // Every entry equal to the unlocked accessory is flagged and saved.
            if (accessory == unlockedAccessory)
            {
                accessory.IsUnlocked = true;
                GameManager.Instance.SavingManager.Save(unlockedAccessory);
            }
        }
    }
    
    void SetAccessoryFromSaveData()
    {
        foreach (var accessory in m_accessories)
        {
            // Each flag is overwritten with the saved value, so any unlock not held in save data
            // is cleared.
            accessory.IsUnlocked = GameManager.Instance.SavingManager.Load(accessory);
        }
    }
}
