/*
 * Sends the game list as an int count followed by each GameInfo in order. Reading rebuilds it
 * through Utils.GetList, which stops early if the data ends.
 */
using System.Collections.Generic;
using LiteNetLib.Utils;
using SymeRix;


namespace SymeRix.Event.Game
{
    public class AllGamesInfo : INetSerializable
    {
        public List<GameInfo> allGamesInfo;

        public AllGamesInfo()
        {
        }

        public AllGamesInfo(List<GameInfo> allGamesInfo)
        {
            this.allGamesInfo = allGamesInfo;
        }

        public void Serialize(NetDataWriter writer)
        {
            // allGamesInfo must not be null here, since Count is read without a check.
            writer.Put(allGamesInfo.Count);
            foreach (var item in allGamesInfo)
                writer.Put(item);
        }

        public void Deserialize(NetDataReader reader)
        {
            allGamesInfo = Utils.GetList<GameInfo>(reader);
        }
    }
}
