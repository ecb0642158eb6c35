/// <summary>
/// How a game scene sets up its host: a fresh deal, or the match saved for its mode.
/// </summary>
public enum ELoadMode
{
    SIMPLE_INIT = 0,
    LOAD_FROM_DATA
}
