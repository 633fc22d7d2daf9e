/*
 * Holds a protocol number in a public static field that any code in the process can change.
 */
namespace SymeRix
{
    public class Network
    {
        public static int protocol = 15;
    }
}
