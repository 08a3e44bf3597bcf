/// <summary>
/// Cast to int, the index of the coin prefab in the ObjectSpawner.
/// </summary>
public enum CoinType
{
    SILVER,
    GOLD
}
