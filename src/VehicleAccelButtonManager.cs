/*
 * Turns on-screen button presses into the touch axes for the driven vehicle. UI calls
 * SetButtonState to record each button in IsButtonDown, which is indexed by the Type enum. In
 * vehicle mode, Update writes Vertical_TouchInput, and in Button control mode it also ramps
 * Horizontal_TouchInput.
 */
using UnityEngine;

public class VehicleAccelButtonManager : MonoBehaviour 
{

	public static VehicleAccelButtonManager Instance;

    public float TurnButtonValue { get; set; }
    public bool[] IsButtonDown   { get; set; }
    public enum Type { Accelerator, Break, LeftTurn, RightTurn }

    void Awake()
    {
        Instance = (Instance == null) ? this : Instance;
        IsButtonDown = new bool[System.Enum.GetValues(typeof(Type)).Length];
    }

    public void SetButtonState(Type ButtonType, bool IsDown)
    {
        IsButtonDown[(int)ButtonType] = IsDown;
    }

    void Update()
    {
        if(!GameManager.Instance.IsInVehicleMode ) { return; }

        // The accelerator wins when both pedals are held. The axis is 1 for accelerate, -1 for
        // brake alone and 0 for neither.
        InputManager.Instance.SetAxis("Vertical_TouchInput", (IsButtonDown[(int)Type.Accelerator] || IsButtonDown[(int)Type.Break]) ? (IsButtonDown[(int)Type.Accelerator] ? 1.0f : -1.0f) : 0.0f);
        if(GameManager.Instance.SelectedControlMethod != GameManager.ControlMethods.Button) {return; }

        float TurnStep = 0.0f;
        if(IsButtonDown[(int)Type.LeftTurn] || IsButtonDown[(int)Type.RightTurn])
        {
            // Holding a turn button moves the value by 2 per second toward 1 or -1, clamped at the
            // end; right wins if both are held. With neither held, it returns toward 0 at 4 per
            // second and stops exactly at 0.
            TurnStep        = (Time.deltaTime/0.5f);
            TurnButtonValue = (IsButtonDown[(int)Type.RightTurn]) ? (TurnButtonValue+TurnStep < 1.0f)? TurnButtonValue+TurnStep : 1.0f : (TurnButtonValue-TurnStep > -1.0f)? TurnButtonValue-TurnStep : -1.0f;
        }
        else if(TurnButtonValue != 0.0f)
        {
            TurnStep        = (Time.deltaTime/0.25f);
            TurnButtonValue = (TurnButtonValue >= 0.0f) ? (TurnButtonValue-TurnStep > 0.0f)? TurnButtonValue-TurnStep : 0.0f : (TurnButtonValue+TurnStep < 0.0f)? TurnButtonValue+TurnStep : 0.0f;
        }
        InputManager.Instance.SetAxis("Horizontal_TouchInput", TurnButtonValue);

    }

}
