/*
 * Wraps a single tag string, and a missing string reads back as an empty string.
 */
using System.Text;
using LiteNetLib.Utils;


namespace SymeRix.Event.Game
{
    public class CustomInfo : INetSerializable
    {
        public string tag;

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(tag);
        }

        public void Deserialize(NetDataReader reader)
        {
            tag = Utils.GetString(reader);
        }
    }
}
