/*
 * Defines the event categories and their sub-types, and writes the common header: a category byte,
 * an optional sub-type byte and the event body. Each reader clamps its byte to the highest value
 * of its enum, so an unknown value reads as NONE.
 */
using System;
using LiteNetLib.Utils;

namespace SymeRix.Event
{
    public static class GameEvent
    {

        public enum Type { NONE, GAME_EVENT, LOBBY_EVENT, CHAT_EVENT, LOGIN_EVENT }

        public enum ChatEventType { NONE , GLOBAL, LOCAL, LOG }

        public enum LobbyEventType
        {
            NONE,
            ALL_GAMES_INFO,
            JOIN_GAME,
            LEAVE_GAME,
            CREATE_GAME,
            PLAYER_LIST,
            START_GAME,
            GAME_STATE_CHANGE,
            GAME_SETTING,
            GAME_SETTING_ONE,
            GAME_SETTING_RESET,
            LOBBY_INFO,
            CUSTOM_INFO
        }

        public enum GameEventType
        {
            NONE,
            CARD_MOVE,
            CARD_SELECT,
            OWN_CARD_SELECT,
            PLAYER_SELECT,
            PLAYER_SELECT_OWN,
            RESULT_INFO,
            PLAYER_TIMER,
            LIFE_CHANGE,
            FULL_GAME_EVENT,
            PLAYER_DEATH,
            CARD_LIST_SELECT,
            CARD_HIGHLIGHT,
            DROP_CARD_CHANGE,
            END_GAME,
            RESET_GAME,
            CONNECTION_CHANGE,
            BLACK_CARD_CHANGE,
            SYNC
        }




        /// <summary>
        /// A secondType of 255 writes no sub-type byte, and a null eventObject writes no body. The
        /// smallest message is therefore the single category byte.
        /// </summary>
        public static void Serialize(NetDataWriter writer, Type type, byte secondType, INetSerializable eventObject)
        {
            writer.Put((byte)type);
            if(secondType < 255)
            writer.Put(secondType);
            if (eventObject != null)
                writer.Put(eventObject);
        }

        public static Type GetType(NetDataReader reader)
        {
            // 4 is LOGIN_EVENT, the last Type value, so a byte of 5 or more reads as NONE.
            return (Type)Utils.GetByteLimit(reader, 4);
        }

        public static GameEventType GetGameEventType(NetDataReader reader)
        {
            // 18 is the last GameEventType value, SYNC. Update it together with the
            // enum.
            return (GameEventType)Utils.GetByteLimit(reader, 18);
        }

        public static LobbyEventType GetLobbyEventType(NetDataReader reader)
        {
            // 12 is CUSTOM_INFO, the last LobbyEventType value.
            return (LobbyEventType)Utils.GetByteLimit(reader, 12);
        }

        public static ChatEventType GetChatEventType(NetDataReader reader)
        {
            // 3 is LOG, the last ChatEventType value.
            return (ChatEventType)Utils.GetByteLimit(reader, 3);
        }
    }
}
