// Stand-in for Unity's Input System package (UnityEngine.InputSystem and .UI): an InputAction bound to one key
// and read through UnityEngine.Input, and the UI input module's submit action (the Return key, which the
// EventSystem also sends as a submit to the selected object).
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        private readonly KeyCode key;

        public InputAction(KeyCode key)
        {
            this.key = key;
        }

        public bool IsPressed()
        {
            return Input.GetKey(key);
        }
    }

    public class InputActionReference
    {
        public InputAction action;
    }
}

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : UIBehaviour
    {
        public InputActionReference submit = new InputActionReference { action = new InputAction(KeyCode.Return) };
    }
}
