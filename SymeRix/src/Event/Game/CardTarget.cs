/*
 * Names where a card comes from or goes to, as one byte for the target kind and a long player id.
 * The methods are virtual so CardSelect can append its own fields after these two.
 */
using LiteNetLib.Utils;

namespace SymeRix.Event.Game
{
    public class CardTarget : INetSerializable
    {
        public CardTargetType targetType;
        public long playerId;

        public enum CardTargetType { NONE, CARD, CHARACTER, BASE, DROP, HAND, TABLE, SKIP, SELECT_LIST }

        /// <summary>
        /// This is the highest accepted enum value, not a count. Bytes 0 to 8 pass, so SELECT_LIST
        /// (8) survives, while 9 or more reads as NONE.
        /// </summary>
        readonly byte cardTargetTypeCount = 8;


        public CardTarget(CardTargetType targetType)
        {
            this.targetType = targetType;
        }

        public CardTarget(CardTargetType targetType, long playerId)
        {
            this.targetType = targetType;
            this.playerId = playerId;
        }

        public CardTarget() { }

        public virtual void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)targetType);
            writer.Put(playerId);
        }

        public virtual void Deserialize(NetDataReader reader)
        {
            targetType = (CardTargetType)Utils.GetByteLimit(reader, cardTargetTypeCount);
            // A missing id reads as -1.
            playerId = Utils.GetLong(reader, -1);
        }
    }
}
