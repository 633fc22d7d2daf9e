/*
 * Sends a user's name and title. id is neither written nor read, so a received UserInfo keeps id
 * 0.
 */
using System.Text;
using LiteNetLib.Utils;

namespace SymeRix
{
    public class UserInfo : INetSerializable
    {
        public int id;
        public string name;
        public int title;




        public void Deserialize(NetDataReader reader)
        {
            name = Utils.GetString(reader);
            title = Utils.GetInt(reader);
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(name);
            writer.Put(title);
        }
    }
}
