using UnityEngine;

/// <summary>
/// A request to play an effect of a pack; Name picks one of the pack's effects, and with a Parent
/// the position is local to it.
/// </summary>
public struct VFXData
{
    public VFXPack VFXPack { get; }
    public Vector3 Position { get; }
    public string Name { get; }
    public Transform Parent { get; }

    public VFXData(VFXPack pack, Vector3 position, string name = "", Transform parent = null)
    {
        VFXPack = pack;
        Position = position;
        Name = name;
        Parent = parent;
    }

    public VFXData(VFXPack pack, Vector3 position, Transform parent) : this(pack, position, "", parent) { }

    public void Reset()
    {
        this = default;
    }
}
