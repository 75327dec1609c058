/// <summary>
/// Counts each listed enum's names once, at static initialization, so callers can size per-value
/// arrays without repeating the reflection call; the count is of declared names, not of distinct
/// values.
/// </summary>
public static class EnumLength
{
    public static readonly int eItemType = System.Enum.GetNames(typeof(eItemType)).Length;
    public static readonly int eWeaponType = System.Enum.GetNames(typeof(eWeaponType)).Length;
    public static readonly int eItemQuality = System.Enum.GetNames(typeof(eItemQuality)).Length;
    public static readonly int eSocketGemType = System.Enum.GetNames(typeof(eSocketGemType)).Length;
    public static readonly int eSocketRuneType = System.Enum.GetNames(typeof(eSocketRuneType)).Length;
    public static readonly int eSocketQuality = System.Enum.GetNames(typeof(eSocketQuality)).Length;
}
