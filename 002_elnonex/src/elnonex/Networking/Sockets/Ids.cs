/*
 * Integer ids for two sockets, of the kind the Socket constructor takes.
 */
using UnityEngine;

namespace ELNONEX.Networking.Sockets
{
    public class Ids
    {
        public const int RTA_Socket = 1;
        public const int IRC_Socket = 2;
    }
}
