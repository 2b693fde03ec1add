/*
 * Moves a first-person character from the movement axes and turns it with the mouse. Yaw turns the
 * body, pitch tilts only the main camera, and the cursor stays locked.
 */
using UnityEngine;

namespace NormeVel.Classroom
{
    /// <summary>角色控制器</summary>
    public class CharacterControl : MonoBehaviour
    {
        [SerializeField]
        private float _moveSpeed;
        [SerializeField]
        private float _rotateSpeed;

        private CharacterController _characterController;
        private Camera _camera;

        private void Start()
        {
            _characterController = GetComponent<CharacterController>();
            _camera = Camera.main;
            Cursor.lockState = CursorLockMode.Locked;
        }

        private void Update()
        {
            Vector3 moveVector = transform.forward * Input.GetAxis("Vertical") + transform.right * Input.GetAxis("Horizontal"); 

            // SimpleMove takes a speed in units per second and applies gravity itself, so no
            // deltaTime scaling is used here.
            _characterController.SimpleMove(moveVector * _moveSpeed);

            float horizontalValue = Input.GetAxis("Mouse X") * _rotateSpeed;
            float verticalValue = Input.GetAxis("Mouse Y") * _rotateSpeed;

            transform.Rotate(0, horizontalValue, 0);
            _camera.transform.Rotate(-verticalValue, 0, 0);
            // Clicking locks the cursor again after something else has unlocked it.
            if (Input.GetMouseButtonDown(0))
            {
                Cursor.lockState = CursorLockMode.Locked;
            }
        }
    }
}
