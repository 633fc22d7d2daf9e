/*
 * Holds the nine per-game settings and writes them as nine ints in a fixed order, which
 * Deserialize reads back in the same order. It also exposes the clamped byte readers for Settings
 * and SettingsOption that OneGameSetting uses.
 */
using LiteNetLib.Utils;

namespace SymeRix.Event.Game
{
    public class GameSettings : INetSerializable
    {
        /// <summary>
        /// These are shared defaults, and a new instance starts from them through the field
        /// initializers below.
        /// </summary>
        public static readonly int
            defaultSelectingCharacters = 2,
            defaultCalmRounds = 0,
            defaultSelfHarm = 0,
            defaultCharacterTimer = 30,
            defaultPhase0Timer = 10,
            defaultPhase1Timer = 10,
            defaultPhase2Timer = 180,
            defaultPhase3Timer = 70,
            defaultActionTimer = 30;

        public int selectingCharacters = defaultSelectingCharacters;
        public int calmRounds = defaultCalmRounds;
        public int selfHarm = defaultSelfHarm;
        public int characterTimer = defaultCharacterTimer;
        public int phase0Timer = defaultPhase0Timer;
        public int phase1Timer = defaultPhase1Timer;
        public int phase2Timer = defaultPhase2Timer;
        public int phase3Timer = defaultPhase3Timer;
        public int actionTimer = defaultActionTimer;


        /// <summary>
        /// Every field is overwritten, and a missing int reads as 0, not as its default. For
        /// example, if the data ends after phase1Timer, phase2Timer becomes 0 instead of 180.
        /// </summary>
        public void Deserialize(NetDataReader reader)
        {
            selectingCharacters = Utils.GetInt(reader);
            calmRounds = Utils.GetInt(reader);
            selfHarm = Utils.GetInt(reader);
            characterTimer = Utils.GetInt(reader);
            phase0Timer = Utils.GetInt(reader);
            phase1Timer = Utils.GetInt(reader);
            phase2Timer = Utils.GetInt(reader);
            phase3Timer = Utils.GetInt(reader);
            actionTimer = Utils.GetInt(reader);
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(selectingCharacters);
            writer.Put(calmRounds);
            writer.Put(selfHarm);
            writer.Put(characterTimer);
            writer.Put(phase0Timer);
            writer.Put(phase1Timer);
            writer.Put(phase2Timer);
            writer.Put(phase3Timer);
            writer.Put(actionTimer);
        }

        /// <summary>
        /// Bytes above 9 read as 0. For example, 9 passes and 10 becomes 0.
        /// </summary>
        public static Settings GetSettings(NetDataReader reader)
        {
            return (Settings)Utils.GetByteLimit(reader, 9);
        }

        /// <summary>
        /// This applies the same clamp with a limit of 4 for the option byte.
        /// </summary>
        public static SettingsOption SettingsOption(NetDataReader reader)
        {
            return (SettingsOption)Utils.GetByteLimit(reader, 4);
        }
    }
}
