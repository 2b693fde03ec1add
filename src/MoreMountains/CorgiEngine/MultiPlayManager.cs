/*
 * Defines a PlayManager subclass whose only member is an empty constructor, so it inherits all
 * behavior.
 */
using Cinemachine;
using MoreMountains.CorgiEngine;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;

// ReSharper disable CheckNamespace

namespace MoreMountains.CorgiEngine
{
    public class MultiPlayManager : PlayManager
    {
        /// <summary>
        /// The implicit base() call runs PlayManager's parameterless constructor; nothing else
        /// happens here.
        /// </summary>
        public MultiPlayManager()
        {
            
        }
    }    
    
}
