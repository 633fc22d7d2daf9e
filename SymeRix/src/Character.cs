/*
 * Holds a game character's id, name, text and life, and sends them through LiteNetLib by writing
 * and reading these four fields in one shared order.
 */
using LiteNetLib.Utils;

namespace SymeRix {
    public class Character : INetSerializable {

        public int id;
        public string name;
        public string text;
        public int life;

        public void Deserialize(NetDataReader reader) {
            id = Utils.GetInt(reader, -1);
            name = Utils.GetString(reader);
            text = Utils.GetString(reader);
            life = Utils.GetInt(reader);
        }

        public void Serialize(NetDataWriter writer) {
            writer.Put(id);
            writer.Put(name);
            writer.Put(text);
            writer.Put(life);
        }
    }
}
