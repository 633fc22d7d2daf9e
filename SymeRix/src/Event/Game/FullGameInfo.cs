/*
 * Sends a full game snapshot: one PlayerInfo in player, an optional last drop card, the players
 * list and an optional player timer. Each optional part is preceded by a bool so the reader knows
 * whether it follows. player and players have no flag and must be non-null when sending.
 */
using System;
using System.Collections.Generic;
using LiteNetLib.Utils;


namespace SymeRix.Event.Game
{
    public class FullGameInfo : INetSerializable
    {
        public PlayerInfo player;
        public Card lastDropCard;
        public List<PlayerInfo> players;
        public Event.PlayerTimer playerTimer;

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(player);
            // With no drop card, only false is written and the next bytes are the player count.
            // For example, the stream is false, then 3, then three PlayerInfo records.
            writer.Put(lastDropCard != null);
            if(lastDropCard != null)
            writer.Put(lastDropCard);
            writer.Put(players.Count);
            foreach (var item in players)
            {
                writer.Put(item);
            }
            writer.Put(playerTimer != null);
            if (playerTimer != null)
                playerTimer.Serialize(writer);
        }

        public void Deserialize(NetDataReader reader)
        {
            player = new PlayerInfo();
            player.Deserialize(reader);
            if (Utils.GetBool(reader))
            {
                lastDropCard = new Card();
                lastDropCard.Deserialize(reader);
            }
            players = Utils.GetList<PlayerInfo>(reader);
            if (Utils.GetBool(reader))
            {
                playerTimer = new Event.PlayerTimer();
                playerTimer.Deserialize(reader);
            }
        }
    }
}
