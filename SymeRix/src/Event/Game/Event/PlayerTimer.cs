using System.Collections.Generic;
using LiteNetLib.Utils;

namespace SymeRix.Event.Game.Event
{
    /// <summary>
    /// Whose turn it is, in which phase and for how long. action, source and need are localization
    /// tags; role and characters are only used for the character choice.
    /// </summary>
    public class PlayerTimer : INetSerializable
    {
        public enum TimerType
        {
            NONE,
            INACTIVE,
            ACTIVE,
            ACTION,
            PHASE3,
            ACTION_EVENT,
            ACTION_EVENT_CONFIRM,
            CONFIRM_INTERACTION,
            ACTION_EVENT_CHARACTER,
            WAIT
        }

        /// <summary>
        /// Highest accepted byte for each enum, inclusive: 9 is WAIT and 4 is DEPUTY.
        /// </summary>
        private readonly byte timerTypeCount = 9, gameRolesCount = 4;

        public long playerId;
        public TimerType timerType;
        /// <summary>
        /// Seconds; 0 or less means no limit.
        /// </summary>
        public int time;
        public string action;
        public string source;
        public string need;
        public PlayerInfo.GameRoles role;
        public List<Character> characters;

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(playerId);
            writer.Put((byte)timerType);
            writer.Put(time);
            writer.Put(action);
            writer.Put(source);
            writer.Put(need);
            writer.Put((byte)role);
            // A null list is written as count 0, matching GetList's count-then-items layout.
            if (characters == null)
                writer.Put(0);
            else
            {
                writer.Put(characters.Count);
                foreach (var item in characters)
                {
                    writer.Put(item);
                }
            }
        }

        public void Deserialize(NetDataReader reader)
        {
            // -1 marks no specific player, as in CardHighlight.
            playerId = Utils.GetLong(reader, -1);
            timerType = (TimerType)Utils.GetByteLimit(reader, timerTypeCount);
            time = Utils.GetInt(reader);
            action = Utils.GetString(reader);
            source = Utils.GetString(reader);
            need = Utils.GetString(reader);
            role = (PlayerInfo.GameRoles)Utils.GetByteLimit(reader, gameRolesCount);
            characters = Utils.GetList<Character>(reader);
        }
    }
}
