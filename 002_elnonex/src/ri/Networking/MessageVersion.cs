/*
 * Holds the message protocol version as a compile-time int constant.
 */
using System;
namespace ri.Networking
{
    public class MessageVersion
    {
        public const int Version = 60;
 
        public MessageVersion()
        {
        }
    }
}
