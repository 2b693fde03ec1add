/*
 * Lets the owning client, rather than the server, write this object's networked position, rotation
 * and scale, which Netcode then passes on to the other peers.
 */
using Unity.Netcode.Components;
using UnityEngine;

namespace Unity.Multiplayer.Samples.Utilities.ClientAuthority
{
    /// <summary>
    /// Used for syncing a transform with client side changes.
    /// This is for a client-owner authoritative model
    /// </summary>
    [DisallowMultipleComponent]
    public class ClientNetworkTransform : NetworkTransform
    {
        /// <summary>
        /// Used to determine who can write to this transform. Owner client only.
        /// This imposes state to the server. This is putting trust on your clients. Make sure no security-sensitive features use this transform.
        /// </summary>
        protected override bool OnIsServerAuthoritative()
        {
            // Returning false makes NetworkTransform take changes from the owner.
            return false;
        }
    }
}
