/// <summary>
/// Six ordered states: NONE as zero, then INIT, LOAD, START, UPDATE, END.
/// </summary>
public enum EGameState
{
    NONE = 0,
    INIT,
    LOAD,
    START,
    UPDATE,
    END
}
