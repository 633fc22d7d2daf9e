/*
 * Changes one setting, written as a setting byte, an option byte and, only when the option is SET,
 * an int value. When the option is not SET no value is written, and reading leaves value as it
 * was.
 */
using LiteNetLib.Utils;

namespace SymeRix.Event.Game
{
    public class OneGameSetting : INetSerializable
    {
        public Settings settings;
        public SettingsOption settingsOption;
        public int value;

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)settings);
            writer.Put((byte)settingsOption);
            if (settingsOption == SettingsOption.SET)
                writer.Put(value);
        }

        public void Deserialize(NetDataReader reader)
        {
            settings = GameSettings.GetSettings(reader);
            settingsOption = GameSettings.SettingsOption(reader);
            if(settingsOption == SettingsOption.SET)
            value = Utils.GetInt(reader);
        }
    }
}
