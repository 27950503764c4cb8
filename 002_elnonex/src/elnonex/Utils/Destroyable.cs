/*
 * Offers a static helper that calls Destroy on an IDestroyable object and does nothing when given
 * null.
 */
using System.Security.Cryptography;

using UnityEngine;


namespace ELNONEX.Utils
{
    public class Destroyable
    {
        public Destroyable()
        {

        }

        public static void Destroy( IDestroyable destroyObj )
        {
            if( destroyObj != null )
            {
                destroyObj.Destroy();
            }

            destroyObj = null;
        }
    }
}
