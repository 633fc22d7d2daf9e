/*
 * Carries a chat message with an optional sender. A presence flag comes before the UserInfo, so a
 * null sender round-trips as null, and the message string always follows.
 */
using System.Text;
using LiteNetLib.Utils;
using SymeRix;

namespace SymeRix.Event
{
    public class ChatEvent : INetSerializable
    {
        public UserInfo userInfo;
        public string message;


        public void Deserialize(NetDataReader reader)
        {
            // The flag decides whether UserInfo bytes follow. When it is false or cannot be read,
            // userInfo is left as it was.
            if (Utils.GetBool(reader))
            {
                userInfo = new UserInfo();
                userInfo.Deserialize(reader);
            }
            
            message = Utils.GetString(reader);
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(userInfo != null);
            if(userInfo != null)
            userInfo.Serialize(writer);
            writer.Put(message);
        }
    }
}
