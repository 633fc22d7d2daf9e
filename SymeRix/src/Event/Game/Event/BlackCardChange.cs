/*
 * Always writes one Card with no presence flag, so card must be non-null when sending. Reading
 * always creates a new Card.
 */
using LiteNetLib.Utils;


namespace SymeRix.Event.Game.Event 
{
    public class BlackCardChange : INetSerializable
    {
        public Card card;
        public void Deserialize(NetDataReader reader)
        {
            card = new Card();
            card.Deserialize(reader);
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(card);
        }
    }
}
