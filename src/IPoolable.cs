/*
 * Contract for objects that a Pooler hands out and later takes back.
 */
using UnityEngine;

public interface IPoolable
{
    Transform GetTransform();
    GameObject GetGameObject();
    void OnInitFromPool(Pooler ownerPool);
    void OnReturnToPool();
}
