/*
 * Sends a card list as a count followed by the cards. A null list is written as count 0, so the
 * receiver gets an empty list rather than null.
 */
using System.Collections.Generic;
using LiteNetLib.Utils;

namespace SymeRix.Event.Game.Event 
{
    public class CardListEvent : INetSerializable
    {
        public List<Card> cards;

        public void Deserialize(NetDataReader reader)
        {
            cards = Utils.GetList<Card>(reader);
        }

        public void Serialize(NetDataWriter writer)
        {
            if (cards == null)
                writer.Put(0);
            else
            {
                writer.Put(cards.Count);
                foreach (var item in cards)
                {
                    writer.Put(item);
                }
            }
        }
    }
}
