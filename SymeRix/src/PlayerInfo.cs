/*
 * Holds one player's game state and writes it in a fixed order: id, user info, role and status
 * bytes, life, a hand count, the hand and table card lists, then the character. The reader follows
 * the same order, clamping both enum bytes and creating fresh nested objects.
 */
using System.Collections.Generic;
using LiteNetLib.Utils;

namespace SymeRix
{
    public class PlayerInfo : INetSerializable
    {
        public int id;
        public UserInfo userInfo;
        public GameRoles gameRole;
        public PlayerStatus playerStatus;
        public Character character;
        public int life;
        /// <summary>
        /// This count is sent apart from handCardsInfo, and nothing here keeps the two equal.
        /// </summary>
        public int handCardsCount;
        public List<Card> handCardsInfo;
        public List<Card> tableCardsInfo;

        public enum GameRoles
        { NONE, SHERIFF, OUTLAW, RENEGADE, DEPUTY }

        public enum PlayerStatus
        {
            NONE,
            ALIVE,
            DEAD,
            DISCONNECTED,
            DEAD_AND_DISONNECTED
        }

        /// <summary>
        /// Both values are the highest accepted enum values (DEPUTY and DEAD_AND_DISONNECTED, both
        /// 4), not counts. Bigger bytes read as NONE.
        /// </summary>
        private readonly byte gameRolesCount = 4, playerStatusCount = 4;





        public void Serialize(NetDataWriter writer)
        {
            writer.Put(id);
            // userInfo, handCardsInfo and tableCardsInfo must be non-null, since each is written
            // without a flag.
            userInfo.Serialize(writer);
            writer.Put((byte)gameRole);
            writer.Put((byte)playerStatus);
            writer.Put(life);
            writer.Put(handCardsCount);
            writer.Put(handCardsInfo.Count);
            foreach (var item in handCardsInfo)
            {
                writer.Put(item);
            }
            writer.Put(tableCardsInfo.Count);
            foreach (var item in tableCardsInfo)
            {
                writer.Put(item);
            }
            // A blank character stands in for one not yet assigned, as the reader always reads one.
            writer.Put(character ?? new Character());
        }



        public void Deserialize(NetDataReader reader)
        {
            // A missing id reads as -1.
            id = Utils.GetInt(reader, -1);
            userInfo = new UserInfo();
            userInfo.Deserialize(reader);
            gameRole = (GameRoles)Utils.GetByteLimit(reader, gameRolesCount);
            playerStatus = (PlayerStatus)Utils.GetByteLimit(reader, playerStatusCount);
            life = Utils.GetInt(reader);
            handCardsCount = Utils.GetInt(reader);
            handCardsInfo = Utils.GetList<Card>(reader);
            tableCardsInfo = Utils.GetList<Card>(reader);
            // Character is always read here, as Serialize always writes one.
            character = new Character();
            character.Deserialize(reader);
        }
    }
}
