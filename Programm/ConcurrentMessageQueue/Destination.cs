/*
 * Names the entry flag values: false for client, true for server.
 */
namespace ConcurrentMessageQueue
{
    public static class Destination
    {
        public const bool Client = false;
        public const bool Server = true;
    }
}
