/*
 * Carries the current drop card or none. A bool flag says whether a Card follows, so null survives
 * the round trip as null instead of failing.
 */
using LiteNetLib.Utils;

namespace SymeRix.Event.Game.Event
{
    public class DropCardChange : INetSerializable
    {
        public Card card;
        public void Deserialize(NetDataReader reader)
        {
            // A missing flag reads as false, which clears card.
            if(Utils.GetBool(reader))
            {
                card = new Card();
                card.Deserialize(reader);
            }
            else
            {
                card = null;
            }
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(card != null);
            if (card != null)
                writer.Put(card);
            
        }
    }
}
