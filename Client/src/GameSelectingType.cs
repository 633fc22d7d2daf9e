/// <summary>
/// Enumerates nine selection states, with NONE as the zero default value.
/// </summary>
public enum GameSelectingType
{
    NONE,
    CARD,
    OWN_CARD,
    PLAYER,
    PLAYER_OWN,
    PHASE3,
    EVENT_CARD,
    EVENT_CHARACTER,
    END,
}
