/*
 * Sends a batch of setting changes as a count followed by byte-and-int pairs. OneGameSettingSet is
 * not serializable itself, so its two fields are written inline here.
 */
using System;
using System.Collections.Generic;
using LiteNetLib.Utils;

namespace SymeRix.Event.Game
{
    public class GameSetting : INetSerializable
    {
        public List<OneGameSettingSet> settings;

        public class OneGameSettingSet
        {
            public Settings settings;
            public int value;
        }

        public void Serialize(NetDataWriter writer)
        {
            // settings must be non-null before sending.
            writer.Put(settings.Count);
            foreach (var item in settings)
            {
                writer.Put((byte)item.settings);
                writer.Put(item.value);
            }
        }

        public void Deserialize(NetDataReader reader)
        {
            settings = new List<OneGameSettingSet>();
            int count = Utils.GetInt(reader);
            // The loop stops early if data runs out, so a count larger than the data yields a
            // shorter list. Setting bytes above 9 become 0, the same limit
            // GameSettings.GetSettings uses.
            for (int i = 0; i < count && !reader.EndOfData; i++)
            {
                settings.Add
                    (
                    new OneGameSettingSet()
                    {
                        settings = (Settings)Utils.GetByteLimit(reader, 9),
                        value = Utils.GetInt(reader)
                    }
                    );
            }
        }
    }
}
