/*
 * Names the game to leave by its long id. Unlike GameJoin, a missing id here reads as 0, not -1.
 */
using LiteNetLib.Utils;


namespace SymeRix.Event.Game
{
    public class GameLeave : INetSerializable
    {
        public long gameId;


        public GameLeave()
        {

        }

        public GameLeave(long gameId)
        {
            this.gameId = gameId;
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(gameId);
        }

        public void Deserialize(NetDataReader reader)
        {
            gameId = Utils.GetLong(reader);
        }
    }
}
