/// <summary>
/// Three play modes, ALL_FIVES, DRAW and BLOCK; NONE marks no mode.
/// </summary>
public enum EGameMode
{
    NONE = 0,
    ALL_FIVES,
    DRAW,
    BLOCK
}
