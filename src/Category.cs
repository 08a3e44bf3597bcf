/// <summary>
/// Bit-flag categories that combine in one value, so FOOD | PLAYER gives 9.
/// </summary>
[System.Flags]
public enum Category
{
    FOOD = 1,
    ENVIRONMENT = 2,
    PROJECTILE = 4,
    PLAYER = 8
}
