/*
 * Marks a card as highlighted or not for a player, sent as a long player id, an int card id and a
 * bool.
 */
using LiteNetLib.Utils;


namespace SymeRix.Event.Game.Event
{ 
    public class CardHighlight : INetSerializable
    {
        public long playerId = -1;
        public int cardId;
        /// <summary>
        /// The initializer is true, but a missing byte on read gives false.
        /// </summary>
        public bool highlight = true;

        public void Deserialize(NetDataReader reader)
        {
            playerId = Utils.GetLong(reader, -1);
            cardId = Utils.GetInt(reader);
            highlight = Utils.GetBool(reader);
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(playerId);
            writer.Put(cardId);
            writer.Put(highlight);
        }
    }
}
