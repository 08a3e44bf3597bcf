/*
 * Keeps one prefab's instances in two lists: a reserve of inactive items ready for reuse and a
 * list of items handed out. Initialize pre-fills the reserve. GetItemFromPool takes from the
 * reserve, or creates a new item when it is empty, and ReturnToPool moves an item back after
 * letting it reset itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pooler
{
    private IPoolable m_poolablePrefab;
    private int m_initialSize;
    private bool m_setAsParent;
    /// <summary>
    /// Passed to SetParent, where true keeps a created item's world pose when it is placed under
    /// the manager.
    /// </summary>
    private bool m_worldPositionStay = true;

    private List<IPoolable> m_reservePool = new List<IPoolable>();
    private List<IPoolable> m_activeList = new List<IPoolable>();
    
    public Pooler(IPoolable prefab, int size = 0, bool setAsParent = true, bool worldPosStay = true)
    {
        m_poolablePrefab = prefab;
        m_initialSize = size;
        m_setAsParent = setAsParent;
        m_worldPositionStay = worldPosStay;
    }
    
    public void Initialize(PoolerManager poolerManager)
    {
        for (int i = 0; i < m_initialSize; i++)
        {
            m_reservePool.Add(CreateItem(poolerManager));
        }
    }

    private IPoolable CreateItem(PoolerManager poolerManager)
    {
        var item = poolerManager.CreateItem(m_poolablePrefab);
        // Items start inactive so that a pre-filled reserve shows nothing in the scene.
        item.GetGameObject().SetActive(false);
        if (m_setAsParent)
            item.GetTransform().SetParent(poolerManager.transform, m_worldPositionStay);
        return item;
    }
    
    public IPoolable GetItemFromPool(PoolerManager poolerManager)
    {
        IPoolable item;
        if (m_reservePool.Count > 0)
        {
            //get last item
            item = m_reservePool[m_reservePool.Count - 1];
            // Taking the last element means no other entries shift on removal.
            m_reservePool.RemoveAt(m_reservePool.Count - 1);
        }
        else
        {
            item = CreateItem(poolerManager);
        }
        m_activeList.Add(item);
        // Passing this pooler gives the item the pool it must be returned to.
        item.OnInitFromPool(this);
        return item;
    }

    public void ReturnToPool(IPoolable poolable)
    {   
        poolable.OnReturnToPool();
        m_activeList.Remove(poolable);
        // Once only: a PooDecal's OnDisable returns it again from within OnReturnToPool.
        if (!m_reservePool.Contains(poolable)) m_reservePool.Add(poolable);
    }
}
