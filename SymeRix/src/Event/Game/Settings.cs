namespace SymeRix.Event.Game
{
    /// <summary>
    /// One lobby setting; goes on the wire as its byte value, so the order is fixed. Follows the
    /// order of GameSettings' fields. GameSettings.GetSettings caps the byte at 9.
    /// </summary>
    public enum Settings
    {
        NONE,
        SelectCharacter,
        Calm,
        SelfHarm,
        CharTimer,
        P0Timer,
        P1Timer,
        P2Timer,
        P3Timer,
        ActionTimer
    }
}
