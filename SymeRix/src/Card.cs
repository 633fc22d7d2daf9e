/*
 * Defines a game card and a card-list wrapper, both sent over LiteNetLib. Serialize writes the
 * fields in a fixed order, and Deserialize reads them back through Utils helpers in that same
 * order. Lists go out as a count followed by their items.
 */
using LiteNetLib.Utils;
using System.Collections.Generic;

namespace SymeRix
{
    public class Card : INetSerializable
    {
        public enum CardType  
        { 
            NONE, 
            BASIC_CARD, 
            BLUE_CARD, 
            GREEN_CARD, 
            CHARACTER_CARD,
            BLACK_CARD
        }
        public enum CardSymbol  
        { 
            NONE, 
            HEARTS, 
            TILES, 
            CLOVERS, 
            PIKES
        }
        public enum CardNumber  
        {  
            NONE,
            NUNMBER_1, 
            NUNMBER_2, 
            NUNMBER_3, 
            NUNMBER_4, 
            NUNMBER_5, 
            NUNMBER_6, 
            NUNMBER_7, 
            NUNMBER_8, 
            NUNMBER_9, 
            NUNMBER_10, 
            NUNMBER_J, 
            NUNMBER_Q, 
            NUNMBER_K,
            NUNMBER_A
        }
        /// <summary>
        /// Upper values handed to Utils.GetByteLimit when each enum byte is read in Deserialize.
        /// </summary>
        private readonly byte cardTypeCount = 5;
        private readonly byte cardSymbolCount = 4;
        private readonly byte cardNumberCount = 14;

        public int id;
        public CardType type;
        public CardSymbol symbol;
        public CardNumber number;
        public string name;
        public string alias;
        public string text;
        public bool specialBlue;
        public List<string> actions;
        public List<string> secondActions;

        /// <summary>
        /// Field order here is the wire format, and Deserialize reads the same sequence, so
        /// changing one method without the other misaligns every later value.
        /// </summary>
        public void Serialize(NetDataWriter writer)
        {
            writer.Put(id);
            // Each enum is sent as one byte, so every member must fit in 0..255; for example,
            // NUNMBER_A is 14.
            writer.Put((byte)type);
            writer.Put((byte)symbol);
            writer.Put((byte)number);
            writer.Put(name);
            writer.Put(alias);
            writer.Put(text);
            writer.Put(specialBlue);
            // A null list is written as count 0, the same as an empty list, so the reader cannot
            // tell the two apart.
            if (actions == null)
            {
                writer.Put(0);
            }
            else
            {
                writer.Put(actions.Count);
                foreach(string action in actions)
                {
                    writer.Put(action);
                }
            }
            if (secondActions == null)
            {
                writer.Put(0);
            }
            else
            {
                writer.Put(secondActions.Count);
                foreach (string action in secondActions)
                {
                    writer.Put(action);
                }
            }
        }

        public void Deserialize(NetDataReader reader)
        {
            id = Utils.GetInt(reader, -1);
            type = (CardType)Utils.GetByteLimit(reader, cardTypeCount);
            symbol = (CardSymbol)Utils.GetByteLimit(reader, cardSymbolCount);
            number = (CardNumber)Utils.GetByteLimit(reader, cardNumberCount);
            name = Utils.GetString(reader);
            alias = Utils.GetString(reader);
            text = Utils.GetString(reader);
            specialBlue = Utils.GetBool(reader);
            // Reads the count-then-strings layout written by the list branches in Serialize.
            actions = Utils.GetStringList(reader);
            secondActions = Utils.GetStringList(reader);
        }
    }

    /// <summary>
    /// As a struct, a copy shares the same List reference rather than its own list.
    /// </summary>
    public struct CardHolder : INetSerializable
    {
        public List<Card> cards;

        /// <summary>
        /// cards must be assigned before this runs, because its Count is read with no null check.
        /// </summary>
        public void Serialize(NetDataWriter writer)
        {
            writer.Put(cards.Count);
            foreach(Card card in cards)
            {
                writer.Put(card);
            }
        }

        public void Deserialize(NetDataReader reader)
        {
            cards = Utils.GetList<Card>(reader);
        }
    }
}
