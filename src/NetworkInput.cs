/*
 * Relays one player's jump, interact and movement input across the network so that each peer's
 * linked MachoInputManager receives the same values. Callers on any peer use the Change methods.
 * The server writes the NetworkVariables directly, while a client forwards the value through a
 * ServerRpc that makes the write on the server. The change callbacks set in Start then push each
 * new value into the linked input manager, so SetInputManager must be called before the first
 * change arrives.
 */
using Unity.Netcode;
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

public class NetworkInput : NetworkBehaviour
{
    MachoInputManager LinkedInputManager;
    /// <summary>
    /// Button states travel as ints and are cast back to MMInput.ButtonStates in the callbacks;
    /// everyone can read these variables, but only the server can write them.
    /// </summary>
    NetworkVariable<int> JumpState = new NetworkVariable<int>(0, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    NetworkVariable<int> InteractState = new NetworkVariable<int>(0, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    NetworkVariable<Vector2> PrimaryMovement = new NetworkVariable<Vector2>(Vector2.zero, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);

    void Start()
    {

        // Assigning rather than adding replaces any earlier handler; p is the previous value and n
        // the new one.
        JumpState.OnValueChanged = (int p, int n) =>
        {
            LinkedInputManager.JumpButton.State.ChangeState((MMInput.ButtonStates)n);
        };

        InteractState.OnValueChanged = (int p, int n) =>
        {
            LinkedInputManager.InteractButton.State.ChangeState((MMInput.ButtonStates)n);
        };

        PrimaryMovement.OnValueChanged = (Vector2 p, Vector2 n) =>
        {
            LinkedInputManager.SetMovement(n);
        };


    }

    void Update()
    {

    }

    public void SetInputManager(MachoInputManager inputManager)
    {
        LinkedInputManager = inputManager;
    }

    public void ChangeJumpState(int state)
    {
        if(IsServer)
        {
            JumpState.Value = state;
        }
        else
        {
            ChangeJumpStateServerRpc(state);
        }
        
    }

    public void ChangeInteractState(int state)
    {
        if (IsServer)
        {
            InteractState.Value = state;
        }
        else
        {
            ChangeInteractStateServerRpc(state);
        }
    }

    public void ChangePrimaryMovement(Vector2 value)
    {
        if (IsServer)
        {


            if (value != Vector2.zero)
            {
                PrimaryMovement.Value = value;
            }
            PrimaryMovement.Value = value;
        }
        else
        {
            ChangePrimaryMovementServerRpc(value);
        }
    }

    /// <summary>
    /// RequireOwnership = false lets any client drive these values, not only the object's owner.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void ChangeJumpStateServerRpc(int state)
    {
        JumpState.Value = state;
    }

    [ServerRpc(RequireOwnership = false)]
    public void ChangeInteractStateServerRpc(int state)
    {
        InteractState.Value = state;
    }

    [ServerRpc(RequireOwnership = false)]
    public void ChangePrimaryMovementServerRpc(Vector2 value)
    {
        PrimaryMovement.Value = value;
    }
}
