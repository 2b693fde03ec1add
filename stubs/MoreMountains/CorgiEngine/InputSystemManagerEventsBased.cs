// Stand-in for Corgi Engine's InputSystemManagerEventsBased: an input manager with a player id, jump and
// interact buttons whose states are set from outside, and a primary movement set through SetMovement.
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class InputSystemManagerEventsBased : MonoBehaviour
    {
        public string PlayerID = "Player1";
        public MMInput.IMButton JumpButton { get; } = new MMInput.IMButton();
        public MMInput.IMButton InteractButton { get; } = new MMInput.IMButton();
        public Vector2 PrimaryMovement { get; protected set; }

        public virtual void SetMovement(Vector2 movement)
        {
            PrimaryMovement = movement;
        }
    }
}
