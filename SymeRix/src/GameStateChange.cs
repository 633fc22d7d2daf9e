/*
 * Announces a new game state as one byte. A missing byte reads as 0, which is NONE.
 */
using LiteNetLib.Utils;

namespace SymeRix
{
    public class GameStateChange : INetSerializable
    {
        public GameInfo.GameState gameState;


        public GameStateChange()
        {

        }

        public GameStateChange(GameInfo.GameState gameState)
        {
            this.gameState = gameState;
        }


        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)gameState);

        }

        public void Deserialize(NetDataReader reader)
        {
            gameState = (GameInfo.GameState)Utils.GetByte(reader);
        }
    }
}
