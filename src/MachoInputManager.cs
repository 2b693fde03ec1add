/*
 * Subclass of the Corgi Engine event-based Input System manager that adds no members.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;

public class MachoInputManager : InputSystemManagerEventsBased
{
}
