/*
 * Sends a list of users as a count followed by each UserInfo's fields, and reading rebuilds them
 * with Utils.GetList. userInfos must be non-null when sending.
 */
using System;
using System.Collections.Generic;
using LiteNetLib.Utils;


namespace SymeRix.Event.Game
{
    public class PlayerList : INetSerializable
    { 
        public List<UserInfo> userInfos;

        public PlayerList()
        {
        }

        public PlayerList(List<UserInfo> userInfos)
        {
            this.userInfos = userInfos;
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(userInfos.Count);
            foreach (var item in userInfos)
            {
                // Calling Serialize directly writes the same bytes the reader expects, since
                // UserInfo has no prefix of its own.
                item.Serialize(writer);
            }
        }

        public void Deserialize(NetDataReader reader)
        {
            this.userInfos = Utils.GetList<UserInfo>(reader);
        }
    }
}
