using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's input. Touch controls set the named axes ("Vertical_TouchInput",
/// "Horizontal_TouchInput", "Lean_TouchInput", "Acceleration") that the game reads back; the phone's
/// back key is Escape. No game controller is attached, so MainController is the touch screen and
/// every controller button and stick reads as idle.
/// </summary>
public class InputManager : MonoBehaviour
{
	#region Enums
	public enum ButtonMapType
	{
		Default,
		Keyboard,
		Xbox,
		Sony,
		Amazon
	}
	#endregion

	#region Classes
	public class Controller
	{
		public ButtonMapType Type = ButtonMapType.Default;
		public string RefName = string.Empty;
	}
	#endregion

	#region Functions
	private void Awake()
	{
		Instance = (Instance == null) ? this : Instance;
	}

	public void SetAxis(string AxisName, float Value)
	{
		Axes[AxisName] = Value;
	}

	public float GetAxis(string AxisName)
	{
		float Value;
		return Axes.TryGetValue(AxisName, out Value) ? Value : 0f;
	}

	public bool GetBackscreenKey()
	{
		return Input.GetKeyDown(KeyCode.Escape);
	}

	public bool IsControllerInUse()
	{
		return IsControllerActive;
	}

	public bool GetMenuConfirm()
	{
		return false;
	}

	public float GetMenuNavigation()
	{
		return 0f;
	}

	public float GetHorizontalTurn()
	{
		return 0f;
	}

	public bool GetLeftButton()
	{
		return false;
	}

	public bool GetRightButton()
	{
		return false;
	}

	public bool GetTopButton()
	{
		return false;
	}

	public bool GetBottomButton()
	{
		return false;
	}

	public bool GetLeftBumperButton()
	{
		return false;
	}

	public bool GetRightBumperButton()
	{
		return false;
	}

	public void ShowKeyboardControlHelpPopup()
	{
		MessagePopupManager.Instance.ShowMessage("Keyboard Controls", "[c]C[/c] - Enter or exit the vehicle\n[c]Q[/c] - Siren on or off\n[c]LSHIFT[/c] - Accept job\n[c]ESC[/c] - Decline job, back");
	}
	#endregion

	#region Vars
	public bool IsControllerAvailable { get { return false; } }
	public bool IsControllerActive { get { return IsControllerAvailable; } }

	public Controller MainController = new Controller();

	private Dictionary<string, float> Axes = new Dictionary<string, float>();

	public static InputManager Instance;
	#endregion
}
