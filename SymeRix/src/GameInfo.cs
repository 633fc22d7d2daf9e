/*
 * Describes one game: its id, name, privacy flag, state, two counts, the user list and the full
 * GameSettings block. playersCount is sent separately from the list, and nothing here keeps the
 * two equal.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LiteNetLib.Utils;

namespace SymeRix
{
    public class GameInfo : INetSerializable
    {

        public long id;
        public string name;
        public bool privateGame;
        public GameState gameState;
        public int playersCount;
        public int maxPlayers;
        public List<UserInfo> players;
        public Event.Game.GameSettings gameSettings;


        public enum GameState
        {
            NONE,
            LOBBY,
            GAME,
            END
        }

        /// <summary>
        /// The name alone is used as the text form.
        /// </summary>
        public override string ToString()
        {
            return name;
        }


        /// <summary>
        /// This is the highest accepted GameState value (END = 3), not a count. Higher bytes read
        /// as NONE.
        /// </summary>
        private readonly byte gameStateCount = 3;

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(id);
            writer.Put(name);
            writer.Put(privateGame);
            writer.Put((byte)gameState);
            writer.Put(playersCount);
            writer.Put(maxPlayers);
            // players and gameSettings must be non-null, since neither has a presence flag.
            writer.Put(players.Count);
            foreach (var item in players)
            {
                writer.Put(item);
            }
            writer.Put(gameSettings);
        }

        public void Deserialize(NetDataReader reader)
        {
            // A missing id reads as -1.
            id = Utils.GetLong(reader, -1);
            name = Utils.GetString(reader);
            privateGame = Utils.GetBool(reader);
            gameState = (GameState)Utils.GetByteLimit(reader, gameStateCount);
            playersCount = Utils.GetInt(reader);
            maxPlayers = Utils.GetInt(reader);
            players = Utils.GetList<UserInfo>(reader);
            gameSettings = new Event.Game.GameSettings();
            gameSettings.Deserialize(reader);
        }
    }
}
