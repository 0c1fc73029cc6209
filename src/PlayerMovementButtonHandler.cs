/*
 * Turns an on-screen movement button's press and release into touch axis values on the
 * InputManager singleton, with each instance's direction chosen in the inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayerMovementButtonHandler : MonoBehaviour
{
    public enum Type
    {
        MoveForward,
        MoveBackward,
        MoveLeft,
        MoveRight
    }
    public Type ButtonType;

    void OnPress(bool IsDown)
    {

        switch (ButtonType)
        {
            case Type.MoveForward:
            case Type.MoveBackward:
                // While held, forward or right writes 1 and backward or left writes -1; release
                // writes 0 to that whole axis.
                InputManager.Instance.SetAxis("Vertical_TouchInput", IsDown ? ((ButtonType == Type.MoveForward) ? 1.0f : -1.0f) : 0.0f);
                break;
            case Type.MoveLeft:
            case Type.MoveRight:
                InputManager.Instance.SetAxis("Horizontal_TouchInput", IsDown ? ((ButtonType == Type.MoveRight) ? 1.0f : -1.0f) : 0.0f);
                break;
        }
    }
}
