using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's input. Touch controls set the named axes ("Vertical_TouchInput",
/// "Horizontal_TouchInput", "Lean_TouchInput", "Acceleration") that the game reads back; beside them,
/// while a controller is in use, "Horizontal" and "Vertical" read the engine's movement axes (a pad's
/// left stick, the arrow keys and WASD). The phone's back key is Escape. MainController is the
/// controller in use: an attached game controller, else the
/// keyboard once one of its keys (other than Escape, which the phone's back key sends too) is pressed,
/// else none and the touch screen is used. Every controller type shares one button layout; the game's
/// prompts name the buttons per type (top Y / TRIANGLE / C, right B / CIRCLE / Q, bottom A / CROSS,
/// left X / SQUARE, bumpers LB / RB or LSHIFT / ESC). Menus move on the D-pad, which the engine
/// reports as the arrow keys, and confirm on the bottom button or Return.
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

	/// <summary>
	/// Works out the controller in use before the game reads it, and swaps the on-screen controls
	/// when a controller comes into use or goes.
	/// </summary>
	private void Update()
	{
		string InUse = string.Empty;
		foreach (string JoystickName in Input.GetJoystickNames())
		{
			if (JoystickName != string.Empty)
			{
				InUse = JoystickName;
				break;
			}
		}

		if (InUse == string.Empty)
		{
			foreach (KeyCode Key in KeyboardKeys)
			{
				IsKeyboardUsed = IsKeyboardUsed || Input.GetKeyDown(Key);
			}
			InUse = IsKeyboardUsed ? KeyboardName : string.Empty;
		}

		if (InUse == MainController.RefName)
		{
			return;
		}

		bool WasControllerActive = IsControllerActive;
		MainController = new Controller();
		MainController.RefName = InUse;
		MainController.Type = GetButtonMapType(InUse);

		if (IsControllerActive)
		{
			GameManager.Instance.SetControllerUIMode();
		}
		else if (WasControllerActive)
		{
			GameManager.Instance.SetTouchUIMode();
		}
	}

	private static ButtonMapType GetButtonMapType(string RefName)
	{
		string Name = RefName.ToLowerInvariant();
		if (Name == KeyboardName)
		{
			return ButtonMapType.Keyboard;
		}
		if (Name.Contains("xbox"))
		{
			return ButtonMapType.Xbox;
		}
		if (Name.Contains("sony"))
		{
			return ButtonMapType.Sony;
		}
		return Name.Contains("amazon") ? ButtonMapType.Amazon : ButtonMapType.Default;
	}

	public void SetAxis(string AxisName, float Value)
	{
		Axes[AxisName] = Value;
	}

	public float GetAxis(string AxisName)
	{
		float Value;
		if (AxisName == "Horizontal" || AxisName == "Vertical")
		{
			return IsControllerActive ? Input.GetAxis(AxisName) : 0f;
		}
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
		return Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(KeyCode.Return);
	}

	/// <summary>
	/// One step a press: down or right is the next option (+1), up or left the one before (-1).
	/// </summary>
	public float GetMenuNavigation()
	{
		if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.RightArrow))
		{
			return 1f;
		}
		return (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.LeftArrow)) ? -1f : 0f;
	}

	public float GetHorizontalTurn()
	{
		return (Input.GetKey(KeyCode.RightArrow) ? 1f : 0f) - (Input.GetKey(KeyCode.LeftArrow) ? 1f : 0f);
	}

	public bool GetLeftButton()
	{
		return Input.GetKeyDown(KeyCode.JoystickButton2);
	}

	public bool GetRightButton()
	{
		return Input.GetKeyDown(KeyCode.JoystickButton1) || Input.GetKeyDown(KeyCode.Q);
	}

	public bool GetTopButton()
	{
		return Input.GetKeyDown(KeyCode.JoystickButton3) || Input.GetKeyDown(KeyCode.C);
	}

	/// <summary>
	/// Held, not pressed: the attack fires for as long as it is down.
	/// </summary>
	public bool GetBottomButton()
	{
		return Input.GetKey(KeyCode.JoystickButton0);
	}

	public bool GetLeftBumperButton()
	{
		return Input.GetKeyDown(KeyCode.JoystickButton4) || Input.GetKeyDown(KeyCode.LeftShift);
	}

	public bool GetRightBumperButton()
	{
		return Input.GetKeyDown(KeyCode.JoystickButton5);
	}

	public void ShowKeyboardControlHelpPopup()
	{
		MessagePopupManager.Instance.ShowMessage("Keyboard Controls", "[c]ARROWS[/c] / [c]WASD[/c] - Drive, walk and turn\n[c]C[/c] - Enter or exit the vehicle\n[c]Q[/c] - Siren on or off\n[c]LSHIFT[/c] - Accept job\n[c]ESC[/c] - Decline job, back");
	}
	#endregion

	#region Vars
	public bool IsControllerAvailable { get { return MainController.RefName != string.Empty; } }
	public bool IsControllerActive { get { return IsControllerAvailable; } }

	public Controller MainController = new Controller();

	private Dictionary<string, float> Axes = new Dictionary<string, float>();

	private const string KeyboardName = "keyboard";
	private static readonly KeyCode[] KeyboardKeys = { KeyCode.C, KeyCode.Q, KeyCode.LeftShift, KeyCode.Return, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow };
	private bool IsKeyboardUsed;

	public static InputManager Instance;
	#endregion
}
