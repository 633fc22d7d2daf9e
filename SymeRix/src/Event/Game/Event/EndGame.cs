/*
 * Ends a game with a role byte, and the player list follows only when that role is not NONE.
 * Sending a non-NONE role therefore needs a non-null players list. Reading a NONE role leaves
 * players untouched.
 */
using System;
using System.Collections.Generic;
using LiteNetLib.Utils;


namespace SymeRix.Event.Game.Event
{ 
    public class EndGame : INetSerializable
    {
        public PlayerInfo.GameRoles role;
        public List<EndGamePlayerInfo> players;



        public void Deserialize(NetDataReader reader)
        {
            role = (PlayerInfo.GameRoles)Utils.GetByte(reader);
            if(role != PlayerInfo.GameRoles.NONE)
            players = Utils.GetList<EndGamePlayerInfo>(reader);
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)role);
            if (role != PlayerInfo.GameRoles.NONE)
            {
                writer.Put(players.Count);
                foreach (var item in players)
                {
                    writer.Put(item);
                }
            }
        }
    }
}
