using LiteNetLib.Utils;

namespace SymeRix.Event.Game.Event
{
    /// <summary>
    /// Outcome of the player's last action, as a localization tag.
    /// </summary>
    public class ResultInfo : INetSerializable
    {
        public string resultTag;

        public ResultInfo(string resultTag)
        {
            this.resultTag = resultTag;
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(resultTag);
        }

        public void Deserialize(NetDataReader reader)
        {
            resultTag = Utils.GetString(reader);
        }
    }
}
