namespace SymeRix.Event.Game
{
    /// <summary>
    /// How a OneGameSetting changes its setting. Only SET carries a value. GameSettings.SettingsOption
    /// caps the byte at 4.
    /// </summary>
    public enum SettingsOption
    {
        NONE,
        ADD,
        SUB,
        RESET,
        SET
    }
}
