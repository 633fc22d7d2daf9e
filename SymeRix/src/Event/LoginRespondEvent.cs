/*
 * Answers a login with the user's info, written with no presence flag, so userInfo must be set
 * before sending.
 */
using LiteNetLib.Utils;
using SymeRix;


namespace SymeRix.Event
{
    public class LoginRespondEvent : INetSerializable
    {
        public UserInfo userInfo;

        public void Deserialize(NetDataReader reader)
        {
            userInfo = new UserInfo();
            userInfo.Deserialize(reader);
        }

        public void Serialize(NetDataWriter writer)
        {
            userInfo.Serialize(writer);
        }
    }
}
