/*
 * Serializable set of ball physics values with built-in defaults, which apply to any field that is
 * not set otherwise.
 */
using System;
using UnityEngine;

namespace ELNONEX.RB.Data
{
    [Serializable]
    public class BallPhysicsSettings
    {
        public float ballMass = 7f;
        public float ballGravity = 3f;

        public float restitution = 0.8f;
        public float linerDamping = 0.3f;
        public float angularDamping = 0.3f;
        public float friction = 0.2f;

        public float maxSpeed = 25f;

        public float mysteryForceXZ = 4f;
        public float mysteryForceY = 3.5f;

        public float startForceMin = 5f;
        public float startForceMax = 7f;

        public float ballScale = 1f;

        /// <summary>
        /// Prints gravity, restitution and the two damping values one per line; mass, friction,
        /// speed, forces and scale are left out.
        /// </summary>
        public override string ToString()
        {
            return string.Format("ballGravity = {0}\nrestitution={1}\nlinerDamping={2}\nangularDamping={3}",
                ballGravity, restitution, linerDamping, angularDamping);
        }
    }
}
