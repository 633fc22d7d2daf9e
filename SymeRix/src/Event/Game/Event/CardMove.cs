/*
 * Describes cards moving from one target to another. It sends a sync id, the source and
 * destination targets and a card count, then two length-prefixed lists of selections and cards.
 * Both targets must be set before sending, while either list may be null and is written as an
 * empty list.
 */
using System.Collections.Generic;
using LiteNetLib.Utils;
using SymeRix.Event.Game;


namespace SymeRix.Event.Game.Event
{ 
    public class CardMove : INetSerializable
    {
        public int syncId;
        public CardTarget cardSource;
        public CardTarget cardTarget;
        public int cardCount;
        /// <summary>
        /// Each entry is a CardSelect, which writes its target fields plus a card id and an order,
        /// so it is longer on the wire than a plain CardTarget.
        /// </summary>
        public List<Select.CardSelect> cardSelectList;
        public List<Card> cards;


        public void Serialize(NetDataWriter writer)
        {
            writer.Put(syncId);
            writer.Put(cardSource);
            writer.Put(cardTarget);
            writer.Put(cardCount);
            // A null list is sent as count 0 and comes back as an empty list, not null.
            if (cardSelectList == null)
                writer.Put(0);
            else
            {
                writer.Put(cardSelectList.Count);
                foreach (var item in cardSelectList)
                {
                    writer.Put(item);
                }
            }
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

        public void Deserialize(NetDataReader reader)
        {
            syncId = Utils.GetInt(reader);
            // The reader consumes only a byte and a long for each target, so cardSource and
            // cardTarget must not hold a CardSelect. Its extra ints would shift every later field.
            cardSource = new Game.CardTarget();
            cardSource.Deserialize(reader);
            cardTarget = new Game.CardTarget();
            cardTarget.Deserialize(reader);
            cardCount = Utils.GetInt(reader);
            cardSelectList = Utils.GetList<Select.CardSelect>(reader);
            cards = Utils.GetList<Card>(reader);
        }
    }
}
