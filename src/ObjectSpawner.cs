/*
 * Scatters copies of prefabs at random points over a rectangle centred on this object, optionally
 * snapping, scaling and rotating each, and by default parents them to itself. A scene-load event
 * triggers the first batch. With continuous spawning on, Update adds one item per interval while
 * the tracked list holds fewer than the amount, and a food-eaten event removes entries from that
 * list so spawning resumes. Items come from the game manager's pooler when it holds a pool for the
 * prefab; otherwise they are instantiated. Inspector buttons spawn, destroy or re-snap children by
 * hand.
 */
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;

public class ObjectSpawner : MonoBehaviour
{
    [Range(0, 500)]
    [SerializeField] private int                    m_amount = 50;
    [SerializeField] private Vector2                m_areaSize = new Vector2(1.0f, 1.0f);
    [SerializeField] private bool                   m_spawnOnStart = true;
    [SerializeField] private GameObject[]           m_prefabs;
    [SerializeField] private bool                   m_continuousSpawning = false;
    [SerializeField] [ShowIf("m_continuousSpawning")]
    [Slider(1.0f, 100.0f)] private float            m_spawnRate = 3.0f;
    [SerializeField] private bool                   m_randomizeScale = true;
    [SerializeField] [ShowIf("m_randomizeScale")] 
    private Vector2                                 m_scaleMultiplier = Vector2.one;
    [SerializeField] private bool                   m_randomXRotation;
    [SerializeField] private bool                   m_randomZRotation;
    [SerializeField] private bool                   m_snapToGround = true;
    [SerializeField] private bool                   m_randomYRotation = true;
    [Range(0.0f, 10.0f)] [SerializeField] private float m_yOffset;
    
    [Header("Debug Gizmos")]
    [SerializeField] private bool                   m_drawGizmo = true;
    [ShowIf("m_drawGizmo")] [SerializeField] private Color m_gizmoColor = Color.red;
    [ReadOnly] [ShowIf("m_drawGizmo")] [SerializeField] private GameObject m_gizmo;

    /// <summary>
    /// Holds only items spawned while continuous spawning is on, and its count, not the child
    /// count, is what limits Update.
    /// </summary>
    private List<Interactible> m_foodSpawned = new List<Interactible>();
    private GameManager m_gameManager;
    
    /// <summary>
    /// Seconds left until the next continuous spawn. Update only counts down while this is
    /// positive, so OnEnable or OnSceneLoaded must reset it to start the cycle.
    /// </summary>
    private float m_timer;
    /// <summary>
    /// Running index handed to SpawnPrefab so that continuous spawns cycle through the prefab
    /// array.
    /// </summary>
    private int m_counter;

    void Awake()
    {
        this.BindUntilDestroy("ScenesLoaded", OnSceneLoaded);
        this.BindUntilDestroy<Interactible>("FoodEaten",OnFoodEaten);
    }

    private void OnEnable()
    {
        if (m_continuousSpawning)
        {
            m_timer = m_spawnRate;
        }
    }

    void OnSceneLoaded()
    {
        // The manager may already be cached if SpawnPrefab found it during an editor button call.
        if (m_gameManager == null)
        {
            m_gameManager = GameManager.Instance;
        }
        
        // The editor-time gizmo object is removed before the real objects appear.
        Destroy(m_gizmo);
        // Only the flag and the child count gate this, and when it passes the full amount is
        // spawned whatever already exists: 10 children with an amount of 50 get 50 more.
        if (transform.childCount < m_amount && m_spawnOnStart)
        {
            SpawnPrefabs(m_amount);
        }

        if (m_continuousSpawning)
        {
            m_timer = m_spawnRate;
        }
    }

    private void Update()
    {
        //Spawn that continuously spawns 1 Food
        if (m_continuousSpawning && m_foodSpawned.Count < m_amount)
        {
            if (m_timer > 0)
            {
                m_timer -= Time.deltaTime;
                if (m_timer <= 0)
                {
                    // Post-increment gives indices 0, 1, 2 and so on, so with 3 prefabs the
                    // spawned prefabs go 0, 1, 2, 0, 1 and onward.
                    SpawnPrefab(m_counter++);
                    m_timer = m_spawnRate;
                }
            }
        }
    }
    
    /// <summary>
    /// Spawns in index order, so with a negative prefabIndex object i uses prefab i modulo the
    /// array length.
    /// </summary>
    public void SpawnPrefabs(int amount, int prefabIndex = -1, bool detachFromParent = false)
    {
        for (int i = 0; i < amount; i++)
        {
            SpawnPrefab(i, prefabIndex, detachFromParent);
        }
    }

    private void SpawnPrefab(int objectIndex, int prefabIndex = -1, bool detachFromParent = false)
    {
        // Falls back to a scene search because the editor buttons can call this before any
        // scene-load event has set the manager.
        if (m_gameManager == null)
        {
            m_gameManager = FindObjectOfType<GameManager>();
        }
        
        //Select at random within the area
        Vector3 position = new Vector3(Random.Range(-m_areaSize.x * 0.5f, m_areaSize.x * 0.5f),
                                       0,
                                       Random.Range(-m_areaSize.y * 0.5f, m_areaSize.y * 0.5f));
        // x and z are drawn within half the area size on each side, then offset by this object's
        // position. An area of (4, 2) gives x in [-2, 2] and z in [-1, 1], while y comes from this
        // object alone.
        position += transform.position;
        
        Transform objectTransform = null;
        // A prefabIndex of zero or more picks that prefab directly; otherwise objectIndex modulo
        // the array length does, so with 3 prefabs object 7 uses prefab 1.
        IPoolable poolable = m_gameManager.PoolerManager.GetItemFromPool(
            m_prefabs[prefabIndex >= 0 ? prefabIndex : objectIndex % m_prefabs.Length]);

        if (poolable == null)
        {
            objectTransform = Instantiate(m_prefabs[prefabIndex >= 0 ? prefabIndex : objectIndex % m_prefabs.Length], position, Quaternion.identity).transform;
        }
        else
        {
            objectTransform = poolable.GetTransform();
        }
        // Set again here so that pooled items, which arrive where they last were, land on the
        // chosen point too.
        objectTransform.position = position;
        
        // This is non-null only for pooled items whose component is an Interactible, so
        // instantiated copies never get the apple lift.
        Interactible item = poolable as Interactible;
        if (item != null && item.Info.SubCategory == "Apple")
        {
            objectTransform.position += Vector3.up * 0.1f;
        }
        
        if(m_snapToGround)
        {
            objectTransform.localPosition = Utils.SnapToLayer(objectTransform.localPosition, m_yOffset, m_gameManager.LayerManager.Ground);
        }
        if (m_randomizeScale)
        {
            // Multiplies the current scale by a factor drawn between the multiplier's x and y, so
            // (0.8, 1.2) gives 80% to 120% of the existing scale.
            objectTransform.localScale *= Random.Range(m_scaleMultiplier.x, m_scaleMultiplier.y);
        }
        if (m_randomXRotation)
        {
            objectTransform.localEulerAngles = objectTransform.localEulerAngles.SetX(Random.Range(0.0f, 360.0f));
        }
        if (m_randomYRotation)
        {
            objectTransform.localEulerAngles = objectTransform.localEulerAngles.SetY(Random.Range(0.0f, 360.0f));
        }
        if (m_randomZRotation)
        {
            objectTransform.localEulerAngles = objectTransform.localEulerAngles.SetZ(Random.Range(0.0f, 360.0f));
        }
        objectTransform.GetComponentInChildren<MeshCollider>().Refresh();
        // SetParent with one argument keeps the world pose, so the placement above survives
        // parenting. Detaching leaves the item at the scene root.
        objectTransform.SetParent(detachFromParent == false ? transform : null);

        if (m_continuousSpawning)
        {
            // The root's Interactible is what OnFoodEaten later matches against.
            m_foodSpawned.Add(objectTransform.GetComponent<Interactible>());
        }
    }

    private void OnFoodEaten(Interactible food)
    {
        if (m_foodSpawned.Contains(food))
        {
            m_foodSpawned.Remove(food);
        }
    }

    [Button("Spawn Prefabs")]
    void Spawn()
    {
        SpawnPrefabs(m_amount);        
    }

    [Button("Destroy Objects")]
    void DestroyObjects()
    {
        if (transform.childCount == 0)
        {
            Debug.Log("No childs to destroy");
            return;
        }
        
        // Counts down so that removing a child does not shift the indices still to visit. The
        // child at index 0 is left in place.
        for (var i = transform.childCount - 1; i >= 1; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }
    }

    [Button("Snap To Ground")]
    void SnapToGround()
    {
        if (m_gameManager == null)
        {
            m_gameManager = FindObjectOfType<GameManager>();
        }
        
        // Walks children 1 to m_amount - 1 by index, leaving child 0 alone, and re-projects each
        // onto the ground layer with the same vertical offset as spawning.
        for (int i = 1; i < m_amount; i++)
        {
            Transform child = transform.GetChild(i);
            child.localPosition = Utils.SnapToLayer(child.localPosition, m_yOffset, m_gameManager.LayerManager.Ground);
        }
    }
}
