/*
 * Reports a death with two ids, the role byte and two nested CardMove records for the table and
 * hand cards. Both CardMove fields must be set before sending, since each writes its full layout
 * with no presence flag.
 */
using LiteNetLib.Utils;

namespace SymeRix.Event.Game.Event
{ 
    public class PlayerDeath : INetSerializable
    {
        public int syncId;
        public int targedId;
        public int sourceId;
        public PlayerInfo.GameRoles gameRole;
        public CardMove tableCards;
        public CardMove handCards;



        public void Serialize(NetDataWriter writer)
        {
            writer.Put(syncId);
            writer.Put(targedId);
            writer.Put(sourceId);
            writer.Put((byte)gameRole);
            writer.Put(tableCards);
            writer.Put(handCards);
        }

        public void Deserialize(NetDataReader reader)
        {
            syncId = Utils.GetInt(reader);
            // Missing ids read as -1 here, while a missing sync id reads as 0.
            targedId = Utils.GetInt(reader, -1);
            sourceId = Utils.GetInt(reader, -1);
            gameRole = (PlayerInfo.GameRoles)Utils.GetByte(reader);
            tableCards = new CardMove();
            tableCards.Deserialize(reader);
            handCards = new CardMove();
            handCards.Deserialize(reader);
        }
    }
}
