/*
 * Extends CardTarget with a card id and an order, written after the base fields. The layout is the
 * target's byte and long, then two ints. A missing card id reads as -1.
 */
using LiteNetLib.Utils;

namespace SymeRix.Event.Game.Select
{
    public class CardSelect : CardTarget
    {
        public int cardId;
        public int order;

        public CardSelect() { }

        public CardSelect(CardTargetType targetType) : base(targetType)
        {
        }

        public override void Serialize(NetDataWriter writer)
        {
            base.Serialize(writer);
            writer.Put(cardId);
            writer.Put(order);
        }

        public override void Deserialize(NetDataReader reader)
        {
            base.Deserialize(reader);
            cardId = Utils.GetInt(reader, -1);
            order = Utils.GetInt(reader);
        }
    }
}
