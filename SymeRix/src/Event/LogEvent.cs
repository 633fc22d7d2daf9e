/*
 * Carries a log message together with names, two card lists, custom strings and a count. Each list
 * is written as a length and its items, with null sent as length 0, so the receiver always gets
 * lists, possibly empty.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LiteNetLib.Utils;

namespace SymeRix.Event
{
    public class LogEvent : INetSerializable
    {
        public string message;
        public List<string> names;
        public List<Card> cards;
        public List<Card> cardList;
        public List<string> customStringList;
        public int count;

        public void Deserialize(NetDataReader reader)
        {
            // Passing the current message as the fallback keeps it when no string can be read.
            message = Utils.GetString(reader, message);
            names = Utils.GetStringList(reader);
            // cards and cardList share the same layout and are told apart only by their order in
            // the stream.
            cards = Utils.GetList<Card>(reader);
            cardList = Utils.GetList<Card>(reader);
            customStringList = Utils.GetStringList(reader);
            // A missing count reads as 0.
            count = Utils.GetInt(reader);
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(message);
            if (names == null)
                writer.Put(0);
            else
            {
                writer.Put(names.Count);
                foreach (var item in names)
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
            if (cardList == null)
                writer.Put(0);
            else
            {
                writer.Put(cardList.Count);
                foreach (var item in cardList)
                {
                    writer.Put(item);
                }
            }
            if (customStringList == null)
                writer.Put(0);
            else
            {
                writer.Put(customStringList.Count);
                foreach (var item in customStringList)
                {
                    writer.Put(item);
                }
            }
            writer.Put(count);
        }
    }
}
