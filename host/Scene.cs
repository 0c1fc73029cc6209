/*
 * Builds a whole game scene from code and drives it one simulated frame at a time from typed
 * commands. Create makes every object under an inactive root and a separate prefab holder, filling
 * managers' fields in an order later steps rely on: vehicles before VehicleManager, the reward-ad
 * handler before the in-game screen, and the popup before the controller parts. Build switches the
 * root on and steps the engine until the walker's weapon icons exist. Run turns a command line
 * into Tap, Press, Drag, Back, Key, Pad, Wait or Look. Each touch goes through Reach, which only
 * finds active objects lying under whatever Cover says takes touches, and every input ends by
 * stepping frames through HostLoop; the Held set and the last click are the state kept between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using EVP;
using UnityEngine;
using UnityEngine.Audio;
using UnityStandardAssets.ImageEffects;
using Act = ButtonHandler.ButtonType;

/// <summary>
/// The scene the engine would load, built in code: every object is made inside an inactive root,
/// its components added and its inspector fields set, then the root is switched on so Awake and
/// OnEnable run as at load. SaveDataManager's component is the first one made and each vehicle's
/// before VehicleManager's, so their Start runs first. Art is a blank placeholder.
/// </summary>
public class Scene
{
	/// <summary>
	/// Every step advances the engine by this fixed time, so seconds and frames convert at sixty to
	/// one: Wait(2.5) runs 150 frames, and the drag and double-click timings below count frames at
	/// this rate.
	/// </summary>
	public const float FrameTime = 1f / 60f;

	/// <summary>
	/// Frames run after each tap, press, release or back: a tenth of a second, about the quickest
	/// a player acts again, and time for the screen queue to show what was asked for.
	/// </summary>
	public const int SettleFrames = 6;

	/// <summary>
	/// Parent of every scene object except the templates; it is made inactive in Create and
	/// switched on only in Build, so nothing wakes while fields are still being set.
	/// </summary>
	public GameObject Root;
	/// <summary>
	/// Holds the templates copied at run time: traffic, enemies, chase cars, the grenade and the
	/// weapon icon. It stays inactive and has no parent, so templates never wake themselves and sit
	/// at the world origin, which makes their local positions world positions.
	/// </summary>
	public GameObject Prefabs;
	public GameObject Map;
	public GameObject DrivingUI;
	public GameObject WalkingUI;
	/// <summary>
	/// CreateUI replaces this with ScreenManager's own list, so it and Screens.ScreenObj are the
	/// same list; Look reads it to name the active screens.
	/// </summary>
	public List<GameObject> ScreenObjects = new List<GameObject>();

	public SaveDataManager Save;
	public GameManager Game;
	public ScreenManager Screens;
	public VehicleManager Vehicles;
	public PlayerManager Player;
	public PlayerHandler Walker;
	public PoliceMissionManager Missions;
	public CameraManager Cameras;
	public CollectableManager Collectables;
	public UITweenManager Tweens;
	public UnfreezeManager Props;
	public MessagePopupManager Popup;
	public BikeSelectionHandler BikeSelection;
	public VehicleAccelButtonManager Pedals;
	public FuelManager Fuel;
	public InputManager Inputs;
	public SoundManager Sounds;
	public TrafficLaneManager Traffic;
	public EnemyCharacterManager Enemies;
	public IngameMessageManager Messages;
	public AdMob_Manager Ads;
	public GoogleAnalytics Analytics;
	public IAB_Manager Billing;
	public UnlockEverythingHandler Offer;

	#region Running
	/// <summary>
	/// Builds the scene and runs its first three frames: the Start calls, then the menu screen
	/// coming up. The engine and every static instance left by an earlier scene are cleared first.
	/// </summary>
	public static Scene Build()
	{
		// The engine is reset and stale statics are nulled before any object is made, so the
		// Instance fields set by the new Awake calls are the only ones left.
		HostLoop.Reset();
		ClearStatics();
		Scene S = new Scene();
		S.Create();
		// Switching the inactive root on makes every object's Awake and OnEnable run in one go,
		// after all fields were set.
		S.Root.SetActive(true);
		// One frame runs the Start calls.
		S.Frames(1);
		// The vehicle selection turntable wakes once after the saves are loaded, so its Instance
		// exists when a game is entered straight from the menu (StartGameMap2) without selection.
		S.BikeSelection.gameObject.SetActive(true);
		S.BikeSelection.gameObject.SetActive(false);
		// Two more frames let the menu screen come up before the walker is prepared.
		S.Frames(2);
		// The player on foot wakes once too, so PlayerHandler.Instance exists before the first
		// exit; he waits for his weapon icons, which his waking shows.
		while (S.Player.WeaponSelectContainer.childCount < S.Player.Weapons.Count)
		{
			// Steps one frame at a time until the weapon grid holds one child per entry of
			// Player.Weapons, five as SetWeapons fills it.
			S.Frames(1);
		}
		// Waking and sleeping the walker with no frame stepped between runs his Awake, OnEnable
		// and OnDisable without any Update, and he is left inactive.
		S.Walker.gameObject.SetActive(true);
		S.Walker.gameObject.SetActive(false);
		return S;
	}

	/// <summary>
	/// Each count is one HostLoop.Step of FrameTime; a count of zero or less runs nothing.
	/// </summary>
	public void Frames(int Count)
	{
		for (int i = 0; i < Count; i++)
		{
			HostLoop.Step(FrameTime);
		}
	}

	public void Wait(float Seconds)
	{
		// Seconds become the nearest whole frame count: 2.5 gives 150, 0.01 gives 0.6 which rounds
		// to 1, and anything under half a frame, about 0.008 s, runs no frame at all.
		Frames(Mathf.RoundToInt(Seconds / FrameTime));
	}

	/// <summary>
	/// The Nth (from 1) active object of that name; a copy made at run time answers to its
	/// template's name too.
	/// </summary>
	public static GameObject Find(string Name, int Nth = 1)
	{
		// FindObjectsOfType returns only active objects, so inactive screens and templates never
		// match. Nth counts down on each name match and the match that brings it to zero is
		// returned, so Nth 2 skips the first; an Nth of zero or less never reaches zero and the
		// result is null.
		foreach (Transform T in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			if (ShortName(T.gameObject) == Name && --Nth == 0)
			{
				return T.gameObject;
			}
		}
		return null;
	}

	private static string ShortName(GameObject Go)
	{
		// Strips one trailing "(Clone)", seven characters, so a copy named "WeaponIcon(Clone)"
		// answers to "WeaponIcon"; other names are returned unchanged.
		return Go.name.EndsWith("(Clone)") ? Go.name.Substring(0, Go.name.Length - 7) : Go.name;
	}

	/// <summary>
	/// The click NGUI sends, then SettleFrames frames.
	/// </summary>
	public bool Tap(string Name, int Nth = 1)
	{
		// Holding is false, so a tap only reaches an object under the current Cover; a missing or
		// covered target makes Send return false without running any frames.
		return Send(Reach(Name, Nth, false), "OnClick", null);
	}

	/// <summary>
	/// A press held down, or let go: the release goes to the pressed object wherever the finger
	/// is, as NGUI sends it.
	/// </summary>
	public bool Press(string Name, bool IsDown, int Nth = 1)
	{
		// A release passes Holding true, so it still reaches the object pressed earlier even if
		// another screen now covers it; a press must find the object uncovered.
		GameObject Target = Reach(Name, Nth, !IsDown);
		if (IsDown)
		{
			// Held is what lets Reach pass a covered object on release or drag; a press adds the
			// object and the release removes it, and the set keeps one entry however many presses
			// there were.
			Held.Add(Target);
		}
		else
		{
			Held.Remove(Target);
		}
		return Send(Target, "OnPress", IsDown);
	}

	/// <summary>
	/// The objects a finger is held on.
	/// </summary>
	private readonly HashSet<GameObject> Held = new HashSet<GameObject>();

	/// <summary>
	/// The object a touch meant for that name reaches, or null, saying why; a finger held on it
	/// (Holding) reaches it wherever it is.
	/// </summary>
	private GameObject Reach(string Name, int Nth, bool Holding)
	{
		GameObject Target = Find(Name, Nth);
		if (Target == null)
		{
			// The ordinal is named only past the first, e.g. "No active object named PauseGame
			// #2".
			Console.WriteLine("No active object named " + Name + (Nth > 1 ? " #" + Nth : string.Empty));
			return null;
		}
		// A covered target is still reached when this call is a release or drag and a finger is
		// already held on it.
		if (!Reachable(Target) && !(Holding && Held.Contains(Target)))
		{
			// Cover is asked again only to name the blocking object in the message.
			Console.WriteLine(Name + " is behind " + Cover().name);
			return null;
		}
		return Target;
	}

	private bool Send(GameObject Target, string Message, object Value)
	{
		if (Target == null)
		{
			return false;
		}
		// A null Value selects the argument-free SendMessage; Press always passes its boxed bool,
		// so only OnClick takes this path.
		if (Value == null)
		{
			// DontRequireReceiver means an object with no handler for the message is not an error:
			// Send still reports true and still runs the settle frames.
			Target.SendMessage(Message, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			Target.SendMessage(Message, Value, SendMessageOptions.DontRequireReceiver);
		}
		if (Message == "OnClick")
		{
			// Only clicks feed the double-click check, and it runs before the settle frames so the
			// recorded frame is the one of this click.
			DoubleClick(Target);
		}
		Frames(SettleFrames);
		return true;
	}

	/// <summary>
	/// NGUI's double-click time: a click on the object clicked less than this long before is
	/// followed by OnDoubleClick.
	/// </summary>
	public const float DoubleClickTime = 0.35f;

	private GameObject LastClicked;
	private int LastClickFrame;

	private void DoubleClick(GameObject Target)
	{
		// Frames since the last click, times FrameTime, must be under 0.35 s. Two taps in a row
		// are 6 settle frames apart, 0.1 s, so the second becomes a double click; tap, wait 0.3,
		// tap is 6 + 18 = 24 frames, 0.4 s, so it does not. Nothing follows either if the first
		// click left the object inactive.
		if (Target == LastClicked && (Time.frameCount - LastClickFrame) * FrameTime < DoubleClickTime && Target.activeInHierarchy)
		{
			Target.SendMessage("OnDoubleClick", SendMessageOptions.DontRequireReceiver);
		}
		// Updated on every click, double or not, so a quick third tap counts as a double click of
		// the second.
		LastClicked = Target;
		LastClickFrame = Time.frameCount;
	}

	/// <summary>
	/// Pixels a finger moves in one frame of a drag.
	/// </summary>
	public const float DragStep = 50f;

	/// <summary>
	/// A finger put on the object, at the top middle of its widget (a steering wheel's rim), and
	/// moved by (DX, DY) pixels at DragStep a frame: NGUI's OnDragStart, an OnDrag each frame and
	/// OnDragEnd, with UICamera's touch statics set as NGUI sets them, then SettleFrames frames. A
	/// press around it is the player's own (press, drag, release).
	/// </summary>
	public bool Drag(string Name, float DX, float DY, int Nth = 1)
	{
		// Holding is true, so a drag that follows a press on the same object still reaches it
		// while covered.
		GameObject Target = Reach(Name, Nth, true);
		if (Target == null)
		{
			return false;
		}
		// NGUI handlers read these statics during the drag; a fresh MouseOrTouch gives them a
		// touch in its default state.
		UICamera.currentCamera = Game.NGUIUICamera;
		UICamera.currentTouch = new UICamera.MouseOrTouch();
		UIWidget Widget = Target.GetComponent<UIWidget>();
		// The start is the object's screen point raised by half its widget height: for the
		// 256-pixel steering wheel that is 128 pixels above its centre, the top of the rim. An
		// object with no UIWidget starts at its centre.
		Vector3 Start = Game.NGUIUICamera.WorldToScreenPoint(Target.transform.position) + Vector3.up * (Widget != null ? Widget.height * 0.5f : 0f);
		UICamera.lastEventPosition = Start;
		Target.SendMessage("OnDragStart", SendMessageOptions.DontRequireReceiver);
		// Steps is the longer axis over DragStep, rounded up, at least one: drag LookArea 300 0
		// gives 6 steps of 50 pixels; DX 120, DY 30 gives 3 steps of (40, 10); 0 0 gives one step
		// of zero.
		int Steps = Mathf.Max(1, Mathf.CeilToInt(Mathf.Max(Mathf.Abs(DX), Mathf.Abs(DY)) / DragStep));
		for (int i = 1; i <= Steps; i++)
		{
			// lastEventPosition is where the finger is after step i while OnDrag carries only that
			// step's delta, so the last step lands exactly on Start plus (DX, DY).
			UICamera.lastEventPosition = new Vector2(Start.x + DX * i / Steps, Start.y + DY * i / Steps);
			Target.SendMessage("OnDrag", new Vector2(DX / Steps, DY / Steps), SendMessageOptions.DontRequireReceiver);
			// One frame per step, so a 300-pixel drag takes 6 frames before the settle frames.
			Frames(1);
		}
		Target.SendMessage("OnDragEnd", SendMessageOptions.DontRequireReceiver);
		Frames(SettleFrames);
		return true;
	}

	/// <summary>
	/// The back key, down for the first of SettleFrames frames.
	/// </summary>
	public void Back()
	{
		HostLoop.PressKey(KeyCode.Escape);
		Frames(SettleFrames);
	}

	/// <summary>
	/// A key or controller button, down for the first of SettleFrames frames.
	/// </summary>
	public void Key(KeyCode Code)
	{
		HostLoop.PressKey(Code);
		Frames(SettleFrames);
	}

	/// <summary>
	/// A game controller of that name attached, or with no name every controller detached.
	/// </summary>
	public void Pad(string Name = "")
	{
		HostLoop.AttachController(Name);
		Frames(SettleFrames);
	}

	public void Quit()
	{
		HostLoop.Quit();
	}

	/// <summary>
	/// What takes the touches, as each overlay's full-screen collider covers what is under it: the
	/// popup while it is open, else the topmost screen (ScreenManager's own notion), or the weapon
	/// panel while it is open over the game.
	/// </summary>
	private GameObject Cover()
	{
		// The popup comes first: while its container is shown it takes every touch, whatever
		// screen lies beneath.
		if (Popup.Container.activeInHierarchy)
		{
			return Popup.Container;
		}
		ScreenManager.ScreenType Top = Screens.GetTopmostScreen();
		// The weapon panel counts only when the in-game screen is topmost and the panel is shown;
		// otherwise the topmost screen's object, found through ScreenOf, takes the touches.
		return Top == ScreenManager.ScreenType.Ingame && Screens.WeaponSelection.activeInHierarchy ? Screens.WeaponSelection : ScreenOf(Top);
	}

	public bool Reachable(GameObject Target)
	{
		GameObject Covering = Cover();
		// Walks up from the target through its parents; the target is reachable when it is the
		// covering object or anywhere below it, so anything outside that subtree is not.
		for (Transform Part = Target.transform; Part != null; Part = Part.parent)
		{
			if (Part.gameObject == Covering)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Whether the object answers that NGUI message: a button only the one its event type names
	/// (a press, else a click) and the attack button a press too (held fire); any other script if
	/// it has the method (a click reaches a double-click handler too, as two taps).
	/// </summary>
	private static bool Answers(MonoBehaviour Script, string Message)
	{
		ButtonHandler Button = Script as ButtonHandler;
		if (Button != null)
		{
			// For a ButtonHandler its ButtonEventType decides: an OnPress button answers presses
			// only, any other type answers clicks only, and WeaponAttack answers presses whatever
			// its type.
			bool OnPress = Button.ButtonEventType == ButtonHandler.EventType.OnPress;
			return Message == "OnPress" ? OnPress || Button.ButtonActionType == Act.WeaponAttack : Message == "OnClick" && !OnPress;
		}
		// Walks the script's own class and each base up to but not including MonoBehaviour;
		// DeclaredOnly at each level finds an inherited handler on the base that declares it, and
		// methods of MonoBehaviour and above are never counted.
		for (Type T = Script.GetType(); T != typeof(MonoBehaviour); T = T.BaseType)
		{
			// A click also counts for a script that has only OnDoubleClick, since a click sent by
			// Send can be followed by one.
			if (Array.Exists(T.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), Method => Method.Name == Message || (Message == "OnClick" && Method.Name == "OnDoubleClick")))
			{
				return true;
			}
		}
		return false;
	}

	private void ListReach(StringBuilder Text, string Title, string Message)
	{
		Text.Append(Title);
		HashSet<GameObject> Listed = new HashSet<GameObject>();
		foreach (MonoBehaviour Script in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			// Listed.Add is tested last, so only reachable answering objects enter the set, and an
			// object with several answering scripts is written once.
			if (Answers(Script, Message) && Reachable(Script.gameObject) && Listed.Add(Script.gameObject))
			{
				Text.Append(' ').Append(ShortName(Script.gameObject));
				if (Script is ToggleButtonHandler && Message == "OnClick")
				{
					// A toggle's tap entry adds its current CheckCrossSprite name in brackets, so
					// its state shows in the list.
					Text.Append('(').Append(((ToggleButtonHandler)Script).CheckCrossSprite.spriteName).Append(')');
				}
			}
		}
		Text.AppendLine();
	}

	/// <summary>
	/// The active screens, the driven car (inputs, place, heading) or the walker, the GPS arrow
	/// while shown, the text of every active label, and the names that tap, press and drag reach
	/// (a checkbox with its sprite).
	/// </summary>
	public string Look()
	{
		StringBuilder Text = new StringBuilder("Screens:");
		foreach (GameObject ScreenObj in ScreenObjects)
		{
			// activeSelf, not activeInHierarchy: a screen is listed when its own flag is on, the
			// flag ScreenManager switches.
			if (ScreenObj.activeSelf)
			{
				Text.Append(' ').Append(ScreenObj.name);
			}
		}
		if (Popup.Container.activeSelf)
		{
			Text.Append(" +Popup");
		}
		Text.AppendLine();
		if (Screens.IsIngame())
		{
			// In game the line describes the car while GameManager is in vehicle mode, else the
			// walker.
			Text.Append(Game.IsInVehicleMode ? VehicleInput() : WalkerFacing());
			if (Missions.MissionArrowContainer.activeInHierarchy)
			{
				// DeltaAngle(0, z) maps the arrow's 0..360 rotation to -180..180, so 350 prints as
				// -10; adding 0.0 turns a rounded negative zero into positive zero, so the text
				// never reads "-0".
				Text.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "; GPS arrow {0:0} degrees", Math.Round(Mathf.DeltaAngle(0f, Missions.MissionArrowTransform.localEulerAngles.z)) + 0.0);
			}
			Text.AppendLine();
		}
		foreach (UILabel Widget in UnityEngine.Object.FindObjectsOfType<UILabel>())
		{
			// Real newlines in a label are written as a backslash and n, so each label stays on
			// one output line.
			Text.Append("  ").Append(Widget.name).Append(": ").AppendLine(Widget.text.Replace("\n", "\\n"));
		}
		// The three lists share one reach test, so a name appears only if its object answers that
		// message and lies under the current Cover.
		ListReach(Text, "Tap:", "OnClick");
		ListReach(Text, "Press:", "OnPress");
		ListReach(Text, "Drag:", "OnDrag");
		return Text.ToString();
	}

	private string VehicleInput()
	{
		VehicleController Car = Vehicles.GetActiveVehicle().CarScript.SelfVehicleController;
		// Format slots are numbered out of argument order: 0 to 2 are throttle, brake and steer, 3
		// to 5 the camera yaw, height and zoom, and 6 to 8 the car's x, z and heading, which the
		// text prints before the camera. The same +0.0 rounding as the GPS arrow keeps "-0" out.
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Vehicle input: throttle {0:0.##}, brake {1:0.##}, steer {2:0.##}; at x {6:0.0}, z {7:0.0}, heading {8:0} degrees; camera yaw {3:0} degrees, manual height {4:0.#}, zoom {5:0.#}", Car.throttleInput, Car.brakeInput, Math.Round(Car.steerInput, 2) + 0.0, Mathf.DeltaAngle(0f, Cameras.MainCamera.transform.eulerAngles.y), Cameras.ManualHeightChange, Cameras.ManualZoomChange, Math.Round(Car.transform.position.x, 1) + 0.0, Math.Round(Car.transform.position.z, 1) + 0.0, Math.Round(Mathf.DeltaAngle(0f, Car.transform.eulerAngles.y)) + 0.0);
	}

	private string WalkerFacing()
	{
		// Facing is the walker's raw yaw, 0 to 360, while eye pitch goes through DeltaAngle to
		// -180..180, so looking slightly up prints a small negative number rather than one near
		// 360.
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "On foot: facing {0:0} degrees, eye pitch {1:0} degrees", Walker.transform.eulerAngles.y, Mathf.DeltaAngle(0f, Walker.CameraTransform.localEulerAngles.x));
	}

	/// <summary>
	/// One typed command (see the README). False once the session should end.
	/// </summary>
	public bool Run(string Line)
	{
		// A limit of 2 keeps the rest of the line together as one word, so "pad Gamepad 1" gives
		// the command and "Gamepad 1".
		string[] Words = Line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		// A blank line does nothing, is not echoed and keeps the session going.
		if (Words.Length == 0)
		{
			return true;
		}
		Console.WriteLine("> " + Line.Trim());
		string Arg = Words.Length > 1 ? Words[1].Trim() : string.Empty;
		// The rest is split again: exactly two words with an integer second, as in "tap PauseGame
		// 2", give the name and Nth 2; anything else keeps Arg whole and Nth 1. drag, tilt and
		// stick read these words themselves rather than Arg.
		string[] NameAndNth = Arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		int Nth;
		if (NameAndNth.Length == 2 && int.TryParse(NameAndNth[1], out Nth))
		{
			Arg = NameAndNth[0];
		}
		else
		{
			Nth = 1;
		}
		float Seconds;
		switch (Words[0])
		{
			case "tap": Tap(Arg, Nth); break;
			case "press": Press(Arg, true, Nth); break;
			case "release": Press(Arg, false, Nth); break;
			case "back": Back(); break;
			// pad takes the untouched rest of the line, so a controller name may hold spaces or
			// end in a number; no argument detaches every controller.
			case "pad": Pad(Words.Length > 1 ? Words[1].Trim() : string.Empty); break;
			case "key":
				KeyCode Code;
				// Enum.TryParse is case-sensitive here and also accepts a numeric string, so
				// "Escape" works but "escape" prints the list of key names.
				if (Enum.TryParse(Arg, out Code))
				{
					Key(Code);
				}
				else
				{
					Console.WriteLine("key needs a key name: " + string.Join(", ", Enum.GetNames(typeof(KeyCode))));
				}
				break;
			case "look": Console.Write(Look()); break;
			case "drag":
			case "tilt":
				float[] Numbers;
				// A drag is told by word count: "drag LookArea 300 0" has three words after the
				// command, so the first is the name and two numbers are read from index 1 on. tilt
				// reads all three words as X, Y, Z; a drag with another count gets no name and
				// then fails the three-number check.
				string DragName = Words[0] == "drag" && NameAndNth.Length == 3 ? NameAndNth[0] : null;
				if (!Parse(NameAndNth, DragName != null ? 1 : 0, 3, out Numbers))
				{
					Console.WriteLine("drag NAME DX DY (pixels) or tilt X Y Z (in g), e.g. drag LookArea 300 0");
				}
				else if (DragName != null)
				{
					Drag(DragName, Numbers[0], Numbers[1]);
				}
				else
				{
					// The tilt goes straight to HostLoop, and the settle frames give the game time
					// to read it.
					HostLoop.Tilt(new Vector3(Numbers[0], Numbers[1], Numbers[2]));
					Frames(SettleFrames);
				}
				break;
			case "stick":
				float[] Axes;
				if (Parse(NameAndNth, 0, 2, out Axes))
				{
					// Both axes go to HostLoop together from the two parsed words.
					HostLoop.Stick(Axes[0], Axes[1]);
					Frames(SettleFrames);
				}
				else
				{
					Console.WriteLine("stick X Y (each -1..1), e.g. stick 0 1");
				}
				break;
			// The only command that returns false, ending the session; it runs no frames.
			case "quit": return false;
			case "wait":
				// Seconds are read with the invariant culture, so "2.5" works whatever the
				// machine's locale, and Wait then rounds them to whole frames.
				if (float.TryParse(Arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out Seconds))
				{
					Wait(Seconds);
				}
				else
				{
					Console.WriteLine("wait needs seconds, e.g. wait 2.5");
				}
				break;
			default: Console.WriteLine("Commands: tap NAME [N], press NAME [N], release NAME [N], drag NAME DX DY, tilt X Y Z, stick X Y, back, pad [NAME], key NAME, wait SECONDS, look, quit"); break;
		}
		return true;
	}

	/// <summary>
	/// The numbers of a command, from the word at First on; false unless there are Count words in all.
	/// </summary>
	private static bool Parse(string[] Words, int First, int Count, out float[] Numbers)
	{
		// The array holds every word from First on, so its length shows whether the count was
		// right; any word that is not a number returns false at once. "stick 0" parses one number
		// and then fails Words.Length == 2.
		Numbers = new float[Words.Length - First];
		for (int i = 0; i < Numbers.Length; i++)
		{
			if (!float.TryParse(Words[First + i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out Numbers[i]))
			{
				return false;
			}
		}
		return Words.Length == Count;
	}

	/// <summary>
	/// Statics outlive a scene in one process; every static reference to an engine object in the
	/// game and its stand-ins (the singletons' Instance) is cleared, as a fresh start would have it.
	/// </summary>
	private static List<FieldInfo> StaticReferences;

	private static void ClearStatics()
	{
		// The field scan runs once per process and is cached; later builds only null the cached
		// fields.
		if (StaticReferences == null)
		{
			List<FieldInfo> Found = new List<FieldInfo>();
			// The game's assembly and the one holding AdMob_Manager are both scanned; if they are
			// one assembly its fields are listed twice, which only nulls them twice.
			foreach (Assembly Asm in new[] { typeof(GameManager).Assembly, typeof(AdMob_Manager).Assembly })
			{
				foreach (Type T in Asm.GetTypes())
				{
					// An open generic type's statics belong to each closed type and cannot be
					// written through the open definition, so those types are skipped.
					if (T.IsGenericTypeDefinition)
					{
						continue;
					}
					foreach (FieldInfo F in T.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					{
						// Readonly and const fields are left alone, and only fields whose type is
						// a UnityEngine.Object kind are kept, so plain numbers and strings in
						// statics carry over from one build to the next.
						if (!F.IsInitOnly && !F.IsLiteral && typeof(UnityEngine.Object).IsAssignableFrom(F.FieldType))
						{
							Found.Add(F);
						}
					}
				}
			}
			StaticReferences = Found;
		}
		foreach (FieldInfo F in StaticReferences)
		{
			// The target is null because the fields are static.
			F.SetValue(null, null);
		}
	}
	#endregion

	#region Helpers
	private static GameObject Make(string Name, GameObject Parent, bool Active = true)
	{
		GameObject Go = new GameObject(Name);
		if (Parent != null)
		{
			// worldPositionStays false keeps the new object's local position, rotation and scale
			// as made, relative to its parent.
			Go.transform.SetParent(Parent.transform, false);
		}
		// The flag is set after parenting: an object made active under the inactive root sleeps
		// until Build switches the root on, while one made with Active false stays off even then.
		Go.SetActive(Active);
		return Go;
	}

	private static GameObject Make(string Name, GameObject Parent, Vector3 Position, bool Active = true)
	{
		GameObject Go = Make(Name, Parent, Active);
		// Position is local to the parent; under Root, World and Map, which all sit at the origin,
		// it is also the world position.
		Go.transform.localPosition = Position;
		return Go;
	}

	private static T Add<T>(GameObject Go) where T : Component
	{
		return Go.AddComponent<T>();
	}

	private static T Add<T>(string Name, GameObject Parent, bool Active = true) where T : Component
	{
		return Make(Name, Parent, Active).AddComponent<T>();
	}

	private static UILabel Label(string Name, GameObject Parent, string Text = "", bool Active = true)
	{
		UILabel NewLabel = Add<UILabel>(Name, Parent, Active);
		NewLabel.text = Text;
		return NewLabel;
	}

	private static UISprite Sprite(string Name, GameObject Parent, string SpriteName = "", bool Active = true)
	{
		UISprite NewSprite = Add<UISprite>(Name, Parent, Active);
		NewSprite.spriteName = SpriteName;
		return NewSprite;
	}

	/// <summary>
	/// A tappable widget named after its action.
	/// </summary>
	private static ButtonHandler Button(Act Type, GameObject Parent, bool Active = true)
	{
		// The object is named after the action, which is how Tap, ListReach and the transform.Find
		// calls in CreateIngameScreen and CreateControllerParts find it.
		GameObject Go = Make(Type.ToString(), Parent, Active);
		// CreateUI also sets the UI layer on its whole tree at the end; setting it here covers
		// buttons made under Prefabs, outside that tree.
		Go.layer = LayerMask.NameToLayer("UI");
		Add<UISprite>(Go);
		// The collider is what makes the widget a touch target for NGUI's events.
		Add<BoxCollider>(Go);
		ButtonHandler Handler = Add<ButtonHandler>(Go);
		Handler.ButtonActionType = Type;
		return Handler;
	}

	private static void Buttons(GameObject Parent, params Act[] Types)
	{
		foreach (Act Type in Types)
		{
			Button(Type, Parent);
		}
	}

	/// <summary>
	/// A flashing tween on the widget of that object, stopped until the game starts it.
	/// </summary>
	private static TweenColor Flash(GameObject Go)
	{
		TweenColor Tween = Add<TweenColor>(Go);
		// PingPong over 0.5 s swings the colour to orange and back; it is made disabled so the
		// game, or a later line here, turns it on.
		Tween.style = UITweener.Style.PingPong;
		Tween.duration = 0.5f;
		Tween.to = new Color(1f, 0.5f, 0f);
		Tween.enabled = false;
		return Tween;
	}

	private static AudioClip Clip(string Name)
	{
		// 22050 samples at 44100 Hz, one channel, make a clip half a second long; no sample data
		// is written.
		return AudioClip.Create(Name, 22050, 1, 44100, false);
	}

	private static AnimationClip AnimClip(Animation Anim, string Name, float Length)
	{
		AnimationClip NewClip = new AnimationClip { name = Name, length = Length };
		// The clip is registered under its own name, so playing that name on the Animation finds
		// it.
		Anim.AddClip(NewClip, Name);
		return NewClip;
	}

	/// <summary>
	/// A box standing on its object's origin, as a vehicle body stands on the ground.
	/// </summary>
	private static Mesh BoxMesh(Vector3 Size)
	{
		// Half the size on x and z centres the box there, while y runs from 0 to the full height,
		// so a 1.5-high body has its base on the object's origin.
		Vector3 H = Size * 0.5f;
		Mesh Box = new Mesh { name = "Box" };
		Box.vertices = new[] { new Vector3(-H.x, 0f, -H.z), new Vector3(H.x, 0f, -H.z), new Vector3(-H.x, Size.y, -H.z), new Vector3(H.x, Size.y, -H.z), new Vector3(-H.x, 0f, H.z), new Vector3(H.x, 0f, H.z), new Vector3(-H.x, Size.y, H.z), new Vector3(H.x, Size.y, H.z) };
		return Box;
	}

	/// <summary>
	/// A box collider of that size standing on its object's origin.
	/// </summary>
	private static BoxCollider Box(GameObject Go, Vector3 Size)
	{
		BoxCollider Collider = Add<BoxCollider>(Go);
		Collider.size = Size;
		// Raising the centre by half the height puts the collider's base at the origin. Callers
		// that set center again move it: Ground's center -0.5 with height 1 puts its top at y 0,
		// and a crate at y 0.5 with center 0.25 and height 1.5 spans world y 0 to 1.5, resting on
		// that top.
		Collider.center = new Vector3(0f, Size.y * 0.5f, 0f);
		return Collider;
	}

	private static Transform Point(string Name, GameObject Parent, Vector3 Position)
	{
		return Make(Name, Parent, Position).transform;
	}

	private static List<Transform> Route(string Name, GameObject Parent, params Vector3[] Points)
	{
		GameObject RouteObj = Make(Name, Parent);
		List<Transform> Waypoints = new List<Transform>();
		for (int i = 0; i < Points.Length; i++)
		{
			// Each waypoint is named Name plus its index, so Lane0's points are Lane00, Lane01 and
			// so on, and the list keeps the order the points were given in.
			Waypoints.Add(Point(Name + i, RouteObj, Points[i]));
		}
		return Waypoints;
	}

	private static BezierCurve Path(string Name, GameObject Parent, Vector3 Position, Vector3 Direction)
	{
		BezierCurve Curve = Add<BezierCurve>(Name, Parent);
		Curve.transform.localPosition = Position;
		// Four control points a third apart along Direction make a straight curve Direction long,
		// starting at the object's position.
		Curve.Points = new[] { Vector3.zero, Direction * (1f / 3f), Direction * (2f / 3f), Direction };
		return Curve;
	}
	#endregion

	#region Content
	/// <summary>
	/// These arrays are read side by side by vehicle index in CreateVehicles and SetVehicleContent,
	/// so each needs as many entries as VehicleNames: index 0 is free and needs no jobs, index 1
	/// costs 2500 and needs 3 jobs.
	/// </summary>
	private static readonly string[] VehicleNames = { "Patrol Car", "Interceptor" };
	private static readonly string[] VehicleSkins = { "Standard", "Unmarked" };
	private static readonly int[] VehiclePrices = { 0, 2500 };
	private static readonly int[] VehicleJobsNeeded = { 0, 3 };
	private static readonly float[] VehicleStrengths = { 1f, 1.5f };
	private static readonly float[] VehicleTopSpeeds = { 45f, 60f };
	#endregion

	#region Building
	private void Create()
	{
		Root = new GameObject("Scene");
		Root.SetActive(false);
		Prefabs = new GameObject("Prefabs");
		Prefabs.SetActive(false);

		Save = Add<SaveDataManager>("SaveDataManager", Root);

		GameObject Services = Make("Services", Root);
		Ads = Add<AdMob_Manager>(Services);
		Analytics = Add<GoogleAnalytics>(Services);
		Billing = Add<IAB_Manager>(Services);
		UnityAdsManager UnityAds = Add<UnityAdsManager>(Services);
		UnityAds.GameID = "";

		GameObject Managers = Make("Managers", Root);
		Inputs = Add<InputManager>(Managers);
		Sounds = Add<SoundManager>(Managers);
		Add<AccelerometerManager>(Managers);
		Messages = Add<IngameMessageManager>(Managers);
		MoreCoinsScreenManager MoreCoins = Add<MoreCoinsScreenManager>(Managers);
		Add<RefuelingButton>(Managers);
		IngameLabelManager IngameLabels = Add<IngameLabelManager>(Managers);
		Fuel = Add<FuelManager>(Managers);
		Traffic = Add<TrafficLaneManager>(Managers);
		Enemies = Add<EnemyCharacterManager>(Managers);
		Offer = Add<UnlockEverythingHandler>(Managers);

		GameObject World = Make("World", Root);
		Map = Make("Map", World);
		// The camera, vehicles and player are made before the second block of managers, so their
		// components come earlier in creation order.
		CreateCameras(World);
		CreateVehicles(World);
		CreatePlayer(World);

		Vehicles = Add<VehicleManager>(Managers);
		Player = Add<PlayerManager>(Managers);
		Collectables = Add<CollectableManager>(Managers);
		Missions = Add<PoliceMissionManager>(Managers);
		Cameras = Add<CameraManager>(Managers);
		Tweens = Add<UITweenManager>(Managers);
		Props = Add<UnfreezeManager>(Managers);
		Popup = Add<MessagePopupManager>(Managers);
		Pedals = Add<VehicleAccelButtonManager>(Managers);
		Screens = Add<ScreenManager>(Managers);
		Game = Add<GameManager>(Managers);
		// The start hands a shown interstitial to the game: the gap to the next one restarts
		// and the impression counts, as a shown banner's does.
		Ads.OnInterstitialShown += (Sender, Args) =>
		{
			Game.TimeSinceLastInterstitial = 0f;
			Game.AnalyticsTotalInterstitialImpressions++;
		};
		Ads.OnBannerShown += (Sender, Args) => Game.AnalyticsTotalBannerImpressions++;

		// CreateWorld fills fields of Game, Traffic, Collectables, Props, Vehicles, Cameras and
		// Enemies and makes the job sites CreateMissions reads; CreateBikeSelection makes the
		// handler CreateUI labels; CreateUI makes the screens and popup that CreateControllerParts
		// looks up, so this order must hold.
		CreateWorld(World);
		CreateMissions();
		CreateBikeSelection(World);
		CreateUI(MoreCoins, IngameLabels);
		SetVehicleContent();
		SetWeapons();
		CreateControllerParts();
	}

	private Camera MainCamera;
	private Transform PlayerCameraTransform;

	private void CreateCameras(GameObject World)
	{
		// The camera starts behind and above the station at (0, 12, -30), pitched down 20 degrees
		// and turned 38.
		GameObject CameraObj = Make("MainCamera", World, new Vector3(0f, 12f, -30f));
		CameraObj.tag = "MainCamera";
		CameraObj.layer = LayerMask.NameToLayer("Ignore Raycast");
		CameraObj.transform.localRotation = Quaternion.Euler(20f, 38f, 0f);
		MainCamera = Add<Camera>(CameraObj);
		Add<Grayscale>(CameraObj);
		WaterDetectionHandler Water = Add<WaterDetectionHandler>(CameraObj);
		// The underwater effects object starts inactive.
		Water.UnderwaterEffects = Make("UnderwaterEffects", CameraObj, false);
		Add<SphereCollider>(CameraObj).isTrigger = true;
	}

	private List<VehicleData> VehicleList = new List<VehicleData>();

	private void CreateVehicles(GameObject World)
	{
		GameObject Parking = Make("Vehicles", World);
		for (int i = 0; i < VehicleNames.Length; i++)
		{
			// Vehicle i is parked at x = -10 × (i + 1): the first at (-10, 0.5, -10), the second
			// at (-20, 0.5, -10).
			GameObject Car = Make("Vehicle" + i, Parking, new Vector3(-10f * (i + 1), 0.5f, -10f));
			Car.tag = "Player";
			Car.layer = LayerMask.NameToLayer("Player");
			VehicleData Data = new VehicleData();
			Data.Container = Car;
			Data.SelfRigidbody = Add<Rigidbody>(Car);
			Data.SelfRigidbody.mass = 1500f;
			// The body's collider: what meets the pickups and the pond
			Box(Car, new Vector3(2f, 1.5f, 4.5f));
			VehicleController Controller = Add<VehicleController>(Car);
			Controller.maxSpeedForward = VehicleTopSpeeds[i];
			// The second vehicle gets 0.6 and 1.7 against the first's 0.4 and 1.5.
			Controller.forceCurveShape = 0.4f + 0.2f * i;
			Controller.tireFriction = 1.5f + 0.2f * i;
			Controller.wheels = new Wheel[4];
			for (int w = 0; w < 4; w++)
			{
				WheelCollider WheelCol = Add<WheelCollider>("Wheel" + w, Car);
				WheelCol.gameObject.layer = Car.layer;
				// Even w sits on the left (x -0.8) and odd on the right; w 0 and 1 at the front (z
				// 1.3), 2 and 3 at the back, and only the back two drive.
				WheelCol.transform.localPosition = new Vector3(w % 2 == 0 ? -0.8f : 0.8f, -0.3f, w < 2 ? 1.3f : -1.3f);
				WheelCol.isGrounded = true;
				Controller.wheels[w] = new Wheel { wheelCollider = WheelCol, drive = w >= 2 };
			}
			Add<VehicleDamage>(Car);
			VehicleAudio CarAudio = Add<VehicleAudio>(Car);
			GameObject AudioObj = Make("Audio", Car);
			CarAudio.StingerSiren = Add<AudioSource>(AudioObj);
			CarAudio.WailSiren = Add<AudioSource>(AudioObj);
			CarAudio.YelpSiren = Add<AudioSource>(AudioObj);
			CarAudio.BurningSound = Add<AudioSource>(AudioObj);
			CarAudio.WarningTone = Add<AudioSource>(AudioObj);
			CarAudio.StingerSiren.clip = Clip("SirenStinger");
			CarAudio.WailSiren.clip = Clip("SirenWail");
			CarAudio.YelpSiren.clip = Clip("SirenYelp");
			CarAudio.BurningSound.clip = Clip("Burning");
			CarAudio.WarningTone.clip = Clip("WarningTone");
			Add<VehicleTireEffects>(Car);
			Add<WaterCollisionHandler>(Car);
			Data.CarScript = Add<VehicleHandler>(Car);

			Data.Siren = Add<SirenHandler>("LightBar", Car);
			// Both siren lights start off.
			Data.Siren.SirenLights.Add(Make("SirenRed", Data.Siren.gameObject, false));
			Data.Siren.SirenLights.Add(Make("SirenBlue", Data.Siren.gameObject, false));
			// The exit point is 2.2 to the left of the car's centre, beyond the body's half width
			// of 1.
			Data.ExitTransform = Point("Exit", Car, new Vector3(-2.2f, 0.5f, 0f));
			Data.Camera3rdPersonTransform = Point("Camera3rdPerson", Car, new Vector3(0f, 1f, 0f));
			Data.Camera1stPersonTransform = Point("Camera1stPerson", Car, new Vector3(-0.4f, 1.2f, 0.2f));
			Data.CameraDistance = 7f;
			Data.CameraHeightAdjustment = 1f;
			MeshRenderer Body = Add<MeshRenderer>("Body", Car);
			Body.materials = new[] { new Material(Shader.Find("Standard")) { name = "CarPaint" } };
			// The mesh has the same 2 × 1.5 × 4.5 size as the body collider, so the two match.
			Add<MeshFilter>(Body.gameObject).sharedMesh = BoxMesh(new Vector3(2f, 1.5f, 4.5f));
			Data.VehicleBodyRenderer = Body;
			Data.PlayerModelContainer = Make("Driver", Car);
			Data.PlayerModelRenderer = Add<MeshRenderer>(Data.PlayerModelContainer);
			Data.DamageSmoke = Add<ParticleSystem>("Smoke", Car);
			Data.DamageFire = Add<ParticleSystem>("Fire", Car);
			// The explosion object starts inactive.
			Data.DamageExplosion = Make("Explosion", Car, false);
			VehicleList.Add(Data);
		}
	}

	private List<WeaponData> WeaponList = new List<WeaponData>();

	private void CreatePlayer(GameObject World)
	{
		// The walker starts inactive, so his components do not wake with the root; Build wakes and
		// sleeps him once.
		GameObject PlayerObj = Make("Player", World, false);
		PlayerObj.layer = LayerMask.NameToLayer("WalkingPlayer");
		PlayerObj.tag = "Player";
		Walker = Add<PlayerHandler>(PlayerObj);
		Add<CapsuleCollider>(PlayerObj);
		// Moved by code, so the engine sends him trigger messages (the pickups)
		Add<Rigidbody>(PlayerObj).isKinematic = true;
		PlayerCameraTransform = Point("Eyes", PlayerObj, new Vector3(0f, 0.7f, 0f));
		Walker.CameraTransform = PlayerCameraTransform;

		// The game keys its handcuff tip to RefId 3
		string[] Names = { "Pistol", "Shotgun", "Rifle", "Handcuffs", "Smoke Grenade" };
		for (int i = 0; i < Names.Length; i++)
		{
			// Each weapon's sprite and clip names are built from its name, such as "ShotgunIcon",
			// "ShotgunAttack" and "ShotgunEquip"; SetWeapons reads this list by index, so the
			// order of Names is fixed.
			WeaponData Weapon = new WeaponData { Name = Names[i], IconSprite = Names[i] + "Icon", AttackButtonSprite = Names[i] + "Attack" };
			// Only the pistol's view model starts active (i == 0); the models are children of the
			// eyes, so they follow the camera transform.
			Weapon.ViewModel = Make(Names[i] + "Model", PlayerCameraTransform.gameObject, new Vector3(0.3f, -0.3f, 0.6f), i == 0);
			Weapon.WeaponAnimation = Add<Animation>(Weapon.ViewModel);
			Weapon.EquipAnimationClip = AnimClip(Weapon.WeaponAnimation, Names[i] + "Equip", 0.3f);
			Weapon.UnequipAnimationClip = AnimClip(Weapon.WeaponAnimation, Names[i] + "Unequip", 0.3f);
			Weapon.IdleAnimationClip = AnimClip(Weapon.WeaponAnimation, Names[i] + "Idle", 1f);
			Weapon.AttackAnimationClip = AnimClip(Weapon.WeaponAnimation, Names[i] + "Attack", 0.2f);
			Weapon.ReloadAnimationClip = AnimClip(Weapon.WeaponAnimation, Names[i] + "Reload", 1f);
			Weapon.AttackAudioClips.Add(Clip(Names[i] + "Shot"));
			Weapon.ReloadAudioClips.Add(Clip(Names[i] + "Reload"));
			Weapon.ImpactAudioClip.Add(Clip(Names[i] + "Impact"));
			WeaponList.Add(Weapon);
		}
	}

	private GameObject ShootoutGPS, HostageGPS, EscortWave;
	private BezierCurve ShootoutPath, HostagePath, HostageEnemyPath, EscortPath;
	private List<Transform> EscortRoute, ChaseRoute;

	private void CreateWorld(GameObject World)
	{
		Transform Station = Point("Station", Map, Vector3.zero);
		// A single spawn set: the station at the origin, with hospital spawns 55 and 60 units
		// along x for the walker and the vehicle.
		Game.SpawnPositions.Add(new SpawnTransforms { MainSpawnTransform = Station, HospitalVehicleSpawnTransform = Point("HospitalVehicleSpawn", Map, new Vector3(60f, 0.5f, 0f)), HospitalPlayerSpawnTransform = Point("HospitalPlayerSpawn", Map, new Vector3(55f, 1f, 0f)) });
		Game.MapObjects.Add(Map);
		Game.FiremanMenuModel = Make("MenuModel", World, new Vector3(0f, 0f, -15f));
		Game.MainAudioMixer = new AudioMixer { name = "MainMixer" };

		GameObject Ground = Make("Ground", Map);
		Ground.layer = LayerMask.NameToLayer("Terrain");
		Box(Ground, new Vector3(1000f, 1f, 1000f)).center = new Vector3(0f, -0.5f, 0f);
		Add<MeshRenderer>(Ground).materials = new[] { new Material(Shader.Find("Standard")) { name = "Grass" } };
		Add<SwitchMaterialForDeviceTier>(Ground).HighTierReplacementMaterials.Add(new Material(Shader.Find("Standard")) { name = "GrassDetailed" });

		GameObject Lanes = Make("Lanes", Map);
		// Two square routes for traffic: Lane0 through the corners at ±220, Lane1 through those at
		// ±240, taken in the opposite turning direction.
		Route("Lane0", Lanes, new Vector3(-220f, 0f, -220f), new Vector3(220f, 0f, -220f), new Vector3(220f, 0f, 220f), new Vector3(-220f, 0f, 220f));
		Route("Lane1", Lanes, new Vector3(-240f, 0f, 240f), new Vector3(240f, 0f, 240f), new Vector3(240f, 0f, -240f), new Vector3(-240f, 0f, -240f));
		Traffic.MapLanes.Add(Lanes.transform);
		Traffic.BurntMaterial = new Material(Shader.Find("Standard")) { name = "Burnt" };
		GameObject TrafficCar = Make("TrafficCar", Prefabs);
		TrafficCar.tag = "AI";
		TrafficCar.layer = LayerMask.NameToLayer("EnemyVehicle");
		Add<Rigidbody>(TrafficCar);
		Box(TrafficCar, new Vector3(2f, 1.5f, 4.5f));
		Add<MeshRenderer>(TrafficCar).materials = new[] { new Material(Shader.Find("Standard")) { name = "TrafficPaint" } };
		Add<AICarHandler>(TrafficCar);
		// The traffic car stays under the inactive Prefabs and is only registered as a template.
		Traffic.TrafficVehicleTemplates.Add(TrafficCar);

		GameObject Pickups = Make("Collectables", Map);
		Vector3[] GemSpots = { new Vector3(25f, 1f, 30f), new Vector3(-40f, 1f, 60f), new Vector3(80f, 1f, -20f) };
		for (int i = 0; i < GemSpots.Length; i++)
		{
			// Gems go to both SpinningObjects and BonusObjects, while the four pickups after them
			// only spin; gems sit at the three GemSpots and pickups along z 8 at x 10, 15, 20 and
			// 25.
			CollectableHandler Gem = Add<CollectableHandler>("Gem" + i, Pickups);
			Gem.transform.localPosition = GemSpots[i];
			Gem.CollectableName = "Bonus";
			Add<SphereCollider>(Gem.gameObject).isTrigger = true;
			Collectables.SpinningObjects.Add(Gem);
			Collectables.BonusObjects.Add(Gem.gameObject);
		}
		string[] PickupNames = { "Medipack", "Fuel", "Wrench_free", "Wrench_paid" };
		for (int i = 0; i < PickupNames.Length; i++)
		{
			CollectableHandler Pickup = Add<CollectableHandler>(PickupNames[i], Pickups);
			Pickup.transform.localPosition = new Vector3(10f + 5f * i, 1f, 8f);
			Pickup.CollectableName = PickupNames[i];
			Add<SphereCollider>(Pickup.gameObject).isTrigger = true;
			Collectables.SpinningObjects.Add(Pickup);
		}
		// Pickups are walked into, not stood against or shot at
		foreach (Transform Pickup in Pickups.transform)
		{
			Pickup.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
		}

		// A pond beside the road out of the station: a car driven in hydrolocks
		GameObject Pond = Make("Pond", Map, new Vector3(-30f, 0f, 40f));
		Pond.layer = LayerMask.NameToLayer("Water");
		Box(Pond, new Vector3(20f, 1f, 20f)).isTrigger = true;

		List<UnfreezeOnCollision> Crates = new List<UnfreezeOnCollision>();
		for (int i = 0; i < 3; i++)
		{
			// Crates stand along z at 10, 12 and 14; being 1.5 wide, each is 0.5 from the next.
			GameObject Crate = Make("Crate" + i, Map, new Vector3(-15f, 0.5f, 10f + 2f * i));
			Crate.layer = LayerMask.NameToLayer("Dynamic Props");
			Add<Rigidbody>(Crate);
			Box(Crate, Vector3.one * 1.5f).center = new Vector3(0f, 0.25f, 0f);
			Add<MeshRenderer>(Crate);
			Crates.Add(Add<UnfreezeOnCollision>(Crate));
		}
		// The crates are handed to UnfreezeManager as one array, with one rigidbody taken per
		// frame.
		Props.UnfreezeRigidbodies = Crates.ToArray();
		Props.RigidbodiesToUpdatePerFrame = 1;

		BarrierHandler Barrier = Add<BarrierHandler>("Barrier", Map);
		Barrier.transform.localPosition = new Vector3(0f, 0f, 20f);
		// The arm point is one unit above the barrier's base.
		Barrier.BarrierArm = Point("BarrierArm", Barrier.gameObject, new Vector3(0f, 1f, 0f));
		Barrier.BarrierMovementAudio = Add<AudioSource>(Barrier.gameObject);
		CarAlarmOnCollision Alarm = Add<CarAlarmOnCollision>("ParkedCar", Map);
		Alarm.transform.localPosition = new Vector3(12f, 0.5f, -6f);
		Add<BoxCollider>(Alarm.gameObject).size = new Vector3(2f, 1.5f, 4.5f);
		Alarm.AlarmAudio = Add<AudioSource>(Alarm.gameObject);
		Alarm.HazardsOn = Make("HazardsOn", Alarm.gameObject, false);
		// The hazard lights start off: the on object inactive, the off object active.
		Alarm.HazardsOff = Make("HazardsOff", Alarm.gameObject);
		GameObject Sun = Make("Sun", Map, new Vector3(0f, 80f, 40f));
		Sun.tag = "Sun";
		Add<LensFlare>(Sun);
		Add<MeshRenderer>(Sun).enabled = false;
		Add<SphereCollider>(Sun).radius = 10f;
		Add<SunHandler>(Sun);
		GameObject StreetLight = Make("StreetLight", Map, new Vector3(5f, 6f, 5f));
		Add<Light>(StreetLight);
		Add<LightFlicker>(StreetLight);

		GameObject BulletCollider = Make("VehicleBulletCollider", World);
		BulletCollider.tag = "Player";
		BulletCollider.layer = LayerMask.NameToLayer("Player");
		Vehicles.VehicleBulletCollider = Add<MeshCollider>(BulletCollider);
		Cameras.SkyboxTransform = Point("Skybox", World, Vector3.zero);

		GameObject Jobs = Make("JobSites", Map);
		ShootoutGPS = Make("ShootoutSite", Jobs, new Vector3(0f, 0f, 300f));
		ShootoutPath = Path("ShootoutEnemyPath", Jobs, new Vector3(-10f, 0f, 310f), new Vector3(20f, 0f, 0f));
		HostageGPS = Make("HostageSite", Jobs, new Vector3(-300f, 0f, 0f));
		HostageEnemyPath = Path("HostageEnemyPath", Jobs, new Vector3(-310f, 0f, 10f), new Vector3(0f, 0f, -20f));
		HostagePath = Path("HostagePath", Jobs, new Vector3(-305f, 0f, 0f), new Vector3(0f, 0f, 2f));
		EscortWave = Make("EscortAmbush", Jobs, new Vector3(150f, 0f, 300f));
		EscortPath = Path("EscortEnemyPath", Jobs, new Vector3(160f, 0f, 290f), new Vector3(0f, 0f, 20f));
		EscortRoute = Route("EscortRoute", Jobs, new Vector3(150f, 0f, 100f), new Vector3(150f, 0f, 300f), new Vector3(150f, 0f, 500f));
		ChaseRoute = Route("ChaseRoute", Jobs, new Vector3(200f, 0f, 200f), new Vector3(-200f, 0f, 200f), new Vector3(-200f, 0f, -200f), new Vector3(200f, 0f, -200f));

		// Three templates share one build: a kinematic body, the handler and a Model child with a
		// capsule. Only the enemy and hostage get a ragdoll head, and the model's tag and layer
		// follow the kind.
		foreach (string Kind in new[] { "Enemy", "Hostage", "EnemyVehicle" })
		{
			GameObject Template = Make(Kind, Prefabs);
			Add<Rigidbody>(Template).isKinematic = true;
			EnemyCharacterHandler Handler = Add<EnemyCharacterHandler>(Template);
			GameObject EnemyModel = Make("Model", Template);
			EnemyModel.tag = Kind == "Hostage" ? "Hostage" : "Soldier";
			EnemyModel.layer = Kind == "EnemyVehicle" ? LayerMask.NameToLayer("EnemyVehicle") : 0;
			Add<CapsuleCollider>(EnemyModel);
			Handler.Model = EnemyModel.transform;
			Handler.NormalMuzzleFlash = Make("MuzzleFlash", Template, new Vector3(0.3f, 1.4f, 0.5f), false);
			if (Kind != "EnemyVehicle")
			{
				GameObject Head = Make("RagdollHead", Template, new Vector3(0f, 1.6f, 0f));
				Add<Rigidbody>(Head).isKinematic = true;
				Add<CharacterJoint>(Head);
				Add<AutoConnectJoint>(Head);
			}
			if (Kind == "Enemy")
			{
				// Enemies can have several templates in a list, while the hostage and the enemy
				// vehicle each have a single one.
				Enemies.EnemyTemplates.Add(Template);
			}
			else if (Kind == "Hostage")
			{
				Enemies.HostageTemplate = Template;
			}
			else
			{
				Enemies.VehicleTemplate = Template;
			}
		}
	}

	/// <summary>
	/// One job of each type. MissionInfo[2] is the starter job the game forces first: a shootout
	/// with a single enemy.
	/// </summary>
	private void CreateMissions()
	{
		// Each shootout wave points its GPS at a job site made in CreateWorld; enemy spawns walk
		// their Bezier path with 50 health, and the hostage spawn sets IsHostage instead.
		MissionEventData Shootout = new MissionEventData { DriveToMissionMessage = "Drive to the reported shootout!", CompletionBonusTime = 180f };
		Shootout.WaveData.Add(new MissionWaveData { MissionMessage = "Take down the armed suspect!", GPSTransform = ShootoutGPS.transform });
		Shootout.EnemySpawnData.Add(new MissionEnemySpawnData { Bezier = ShootoutPath, EnemyHealth = 50 });
		MissionEventData HostageShootout = new MissionEventData { DriveToMissionMessage = "Drive to the hostage situation!", CompletionBonusTime = 180f };
		HostageShootout.WaveData.Add(new MissionWaveData { MissionMessage = "Take down the suspect without hurting the hostage!", GPSTransform = HostageGPS.transform });
		HostageShootout.EnemySpawnData.Add(new MissionEnemySpawnData { Bezier = HostageEnemyPath, EnemyHealth = 50 });
		HostageShootout.EnemySpawnData.Add(new MissionEnemySpawnData { Bezier = HostagePath, IsHostage = true });
		Missions.MissionData.Add(Shootout);
		Missions.MissionData.Add(HostageShootout);

		// Both chase templates run the shared ChaseRoute and differ in tag, collider size and
		// rider script.
		Missions.ChaseMissionData.Add(new ChaseMissionEventData { AIVehicleTemplate = ChaseTemplate("ChaseCar", false, new Vector3(2f, 1.5f, 4.5f)), MissionMessages = new List<string> { "Stop the speeding car!", "The suspect is getting away!" } });
		Missions.ChaseMissionData.Add(new ChaseMissionEventData { AIVehicleTemplate = ChaseTemplate("ChaseBike", true, new Vector3(0.8f, 1.2f, 2.2f)), MissionMessages = new List<string> { "Stop the stolen bike!", "Arrest the rider!" } });

		GameObject EscortCar = ChaseTemplate("EscortCar", false, new Vector3(2.2f, 2.5f, 5.5f));
		// The escort van reuses a chase template but swaps in EscortRoute, waits for the player
		// and moves at speed 8; its localPosition takes a world position, which is the same thing
		// because Prefabs sits at the origin with no parent.
		AINavAgent EscortAgent = EscortCar.GetComponent<AINavAgent>();
		EscortAgent.Waypoints = new List<Transform>(EscortRoute);
		EscortAgent.WaitForPlayer = true;
		EscortAgent.Speed = 8f;
		EscortCar.transform.localPosition = EscortRoute[0].position;
		// This overrides the PlayerWontFallOff tag ChaseTemplate gave it.
		EscortCar.tag = "PlayerEasierFallOff";
		EscortMissionEventData Escort = new EscortMissionEventData { AIVehicleTemplate = EscortCar, MissionMessages = new List<string> { "Meet the armored van!", "Escort the van to the bank!" } };
		Escort.WaveData.Add(new MissionWaveData { MissionMessage = "Ambush! Protect the van!", GPSTransform = EscortWave.transform });
		Escort.EnemySpawnData.Add(new MissionEnemySpawnData { Bezier = EscortPath, EnemyHealth = 50 });
		Missions.EscortMissionData.Add(Escort);

		// Each MissionId equals the index of its job in the list of that kind built above: the
		// hostage shootout is MissionData[1], the car chase ChaseMissionData[0], the plain
		// shootout MissionData[0], the bike chase ChaseMissionData[1] and the escort
		// EscortMissionData[0].
		Missions.MissionInfo.Add(new RawMissionData { MissionDescription = "Hostages taken!\\nRescue them from the armed suspect.", MissionType = PoliceMissionManager.MissionTypes.Shootout_Hostages, MissionId = 1 });
		Missions.MissionInfo.Add(new RawMissionData { MissionDescription = "Dangerous driver!\\nStop the speeding car.", MissionType = PoliceMissionManager.MissionTypes.CarChase_Car, MissionId = 0 });
		Missions.MissionInfo.Add(new RawMissionData { MissionDescription = "Shots fired!\\nStop the armed suspect.", MissionType = PoliceMissionManager.MissionTypes.Shootout_NoHostages, MissionId = 0 });
		Missions.MissionInfo.Add(new RawMissionData { MissionDescription = "Stolen bike!\\nArrest the rider.", MissionType = PoliceMissionManager.MissionTypes.CarChase_Bike, MissionId = 1 });
		Missions.MissionInfo.Add(new RawMissionData { MissionDescription = "Escort needed!\\nProtect the armored van.", MissionType = PoliceMissionManager.MissionTypes.Escort_Car, MissionId = 0 });
		Missions.AISpeed = 2.5f;
		// Line of sight is blocked or met by these four layers only, so pickups on Ignore Raycast
		// and crates on Dynamic Props do not count.
		Missions.LineOfSightLayerMask = LayerMask.GetMask("Default", "Player", "WalkingPlayer", "EnemyVehicle");
	}

	private GameObject ChaseTemplate(string Name, bool IsBike, Vector3 Size)
	{
		// Each template starts at the first chase waypoint and gets its own copy of the route
		// list, so the escort's new waypoint list leaves the shared route untouched.
		GameObject Car = Make(Name, Prefabs, ChaseRoute[0].position);
		Car.layer = LayerMask.NameToLayer("EnemyVehicle");
		// Bikes are tagged AIBike, cars PlayerWontFallOff, and the bike's rider child AIBikeRider.
		Car.tag = IsBike ? "AIBike" : "PlayerWontFallOff";
		Add<Rigidbody>(Car);
		Box(Car, Size);
		AINavAgent Agent = Add<AINavAgent>(Car);
		Agent.Waypoints = new List<Transform>(ChaseRoute);
		Agent.Smoke = Make("Smoke", Car, false);
		if (IsBike)
		{
			AIBikeAnimation Rider = Add<AIBikeAnimation>("Rider", Car);
			// The rider script is pointed at its own transform.
			Rider.Rider = Rider.transform;
			Rider.tag = "AIBikeRider";
			Add<CapsuleCollider>(Rider.gameObject);
		}
		else
		{
			Add<AICarAnimation>(Car).SelfVehicle = Car.transform;
		}
		return Car;
	}

	private void SetVehicleContent()
	{
		for (int i = 0; i < VehicleList.Count; i++)
		{
			VehicleData Data = VehicleList[i];
			Data.BikeName = VehicleNames[i];
			Data.SkinName = VehicleSkins[i];
			Data.FunFact = i == 0 ? "The station's trusty workhorse." : "Built for the highway pursuit.";
			Data.Price = VehiclePrices[i];
			Data.JobsNeededToUse = VehicleJobsNeeded[i];
			// Repair costs 500 for the first vehicle and 1000 for the second, and only the first
			// is unlocked at the start.
			Data.RepairCost = 500 + 500 * i;
			Data.Strength = VehicleStrengths[i];
			Data.IsUnlocked = i == 0;
			Vehicles.Vehicles.Add(Data);
		}
		Vehicles.PlayerSkinMaterials.Add(new Material(Shader.Find("Standard")) { name = "PlayerSkin" });
	}

	private void SetWeapons()
	{
		// Indices follow the Names order in CreatePlayer, which keeps the handcuffs at 3.
		WeaponData Pistol = WeaponList[0], Shotgun = WeaponList[1], Rifle = WeaponList[2], Handcuffs = WeaponList[3], Smoke = WeaponList[4];
		Pistol.TotalAmmoCount = 12;
		// Cooldowns set the fire rate: the pistol one shot per 0.3 s, the shotgun per 0.8 s and
		// the rifle per 0.1 s, ten a second.
		Pistol.AttackCooldown = 0.3f;
		Pistol.AttackRange = 100f;
		Pistol.Damage = 25;
		Pistol.ImpactTimeOffset = 0.05f;
		Shotgun.Price = 400;
		Shotgun.TotalAmmoCount = 6;
		Shotgun.ReloadsAvailablePerPurchase = 10;
		Shotgun.AttackCooldown = 0.8f;
		Shotgun.AttackRange = 40f;
		Shotgun.Damage = 60;
		Shotgun.ImpactTimeOffset = 0.05f;
		// Only the shotgun turns bullet fragmentation on.
		Shotgun.WeaponGunSettings.DoBulletsFragmentation = true;
		Rifle.Price = 1500;
		Rifle.TotalAmmoCount = 30;
		Rifle.AttackCooldown = 0.1f;
		Rifle.AttackRange = 100f;
		Rifle.Damage = 20;
		Rifle.ImpactTimeOffset = 0.05f;
		Handcuffs.AttackCooldown = 1f;
		Handcuffs.AttackRange = 5f;
		// Thrown: the copy flies from under the eyes and smokes where it lands, with a spark
		// that goes out at once. The throw clip outlasts the impact, so the reload follows it.
		Smoke.Price = 2000;
		Smoke.TotalAmmoCount = 1;
		Smoke.ReloadsAvailablePerPurchase = 3;
		Smoke.AttackCooldown = 1f;
		Smoke.AttackRange = 0.5f;
		Smoke.ThrowVelocity = 15f;
		Smoke.ImpactTimeOffset = 0.3f;
		// The 0.5 s throw clip against the 0.3 s impact offset leaves 0.2 s of clip after the
		// grenade is released.
		Smoke.AttackAnimationClip.length = 0.5f;
		// The throw point hangs off the eyes, 0.2 down, 0.3 right and 0.8 forward.
		Smoke.ImpactDuplicateTransform = Point("ThrowPoint", PlayerCameraTransform.gameObject, new Vector3(0.3f, -0.2f, 0.8f));
		GameObject Grenade = Make("SmokeGrenade", Prefabs);
		Add<Rigidbody>(Grenade);
		ParticleSystem SmokeParticles = Add<ParticleSystem>(Grenade);
		ParticleSystem.EmissionModule Emission = SmokeParticles.emission;
		// Emission is off on the template, so a copy does not smoke until something turns it on.
		Emission.enabled = false;
		Add<SmokeGrenadeHandler>(Grenade).SmokeParticleSystem = SmokeParticles;
		Add<SelfDestruct>("Spark", Grenade).LiveTime = 0.5f;
		Smoke.ImpactDuplicateTemplate = Grenade;
		// Weapons are handed over only after their data is set; Build waits for one selection icon
		// per entry of this list.
		Player.Weapons.AddRange(WeaponList);
		// Ground and obstacle masks decide what the walker stands on and bumps into; the bullet
		// mask adds Player and EnemyVehicle so shots can hit vehicles.
		Player.GroundLayers = LayerMask.GetMask("Default", "Terrain");
		Player.ObstacleLayers = LayerMask.GetMask("Default", "Dynamic Props");
		Player.ExitVehicleObstacleLayers = LayerMask.GetMask("Default", "Dynamic Props");
		Player.BulletHitLayers = LayerMask.GetMask("Default", "Player", "EnemyVehicle", "Dynamic Props");
		Player.WeaponSoundSource = Add<AudioSource>(Player.gameObject);
		Player.FootstepSoundSource = Add<AudioSource>(Player.gameObject);
		Player.DirtFootstepAudioClips.Add(Clip("StepDirt"));
		Player.StoneFootstepAudioClips.Add(Clip("StepStone"));
		Player.OverwaterMovementAudioClips.Add(Clip("Wade"));
		Player.UnderwaterMovementAudioClips.Add(Clip("Swim"));
		Player.OutOfAmmoClickClip = Clip("Click");
		Game.Player = Walker;
		Game.AskControlSelectionFirstLaunch = true;
	}

	private void CreateBikeSelection(GameObject World)
	{
		// The turntable sits 50 units below the world and starts inactive; its camera is 3 back
		// and 1 up, and the vehicle points are 1 apart on x, scaled to 0.15.
		GameObject Bikes = Make("BikeSelectionBikes", World, new Vector3(0f, -50f, 0f), false);
		BikeSelection = Add<BikeSelectionHandler>(Bikes);
		BikeSelection.CameraTransform = Point("BikeSelectCamera", Bikes, new Vector3(0f, 1f, -3f));
		for (int i = 0; i < VehicleList.Count; i++)
		{
			Transform Model = Point("BikeModel" + i, Bikes, new Vector3(i, 0f, 0f));
			Model.localScale = Vector3.one * 0.15f;
			BikeSelection.Vehicles.Add(Model);
		}
		Screens.BikeSelectionBikes = Bikes;
	}

	private void CreateUI(MoreCoinsScreenManager MoreCoins, IngameLabelManager IngameLabels)
	{
		GameObject UIObj = Make("UIRoot", Root);
		Game.NGUIUIRoot = Add<UIRoot>(UIObj);
		Game.NGUIUICamera = Add<Camera>(UIObj);
		Game.NGUIUICamera.orthographic = true;
		// Half the screen height as the orthographic size gives one world unit per screen pixel on
		// the UI camera.
		Game.NGUIUICamera.orthographicSize = Screen.height * 0.5f;
		Cameras.MainUICamera = Game.NGUIUICamera;
		Cameras.MainUIPanel = Add<UIPanel>(UIObj);
		Cameras.MainCamera = MainCamera;
		Cameras.CCTVGrayscale = MainCamera.GetComponent<Grayscale>();
		// One screen object per ScreenType except Unknown, added in enum order; ScreenOf reads
		// this list by the enum's integer value, so the two must stay in step.
		foreach (ScreenManager.ScreenType Type in Enum.GetValues(typeof(ScreenManager.ScreenType)))
		{
			if (Type != ScreenManager.ScreenType.Unknown)
			{
				GameObject ScreenObj = Make(Type.ToString(), UIObj, false);
				Add<UIWidget>(ScreenObj);
				Screens.ScreenObj.Add(ScreenObj);
			}
		}
		ScreenObjects = Screens.ScreenObj;
		CreateMenuScreens();
		CreateIngameScreen(IngameLabels);
		CreateOtherScreens(MoreCoins);
		CreatePopup(UIObj);
		// Inactive children are included, so screens and hidden parts made earlier all get the UI
		// layer.
		foreach (Transform Part in UIObj.GetComponentsInChildren<Transform>(true))
		{
			Part.gameObject.layer = LayerMask.NameToLayer("UI");
		}
	}

	private GameObject ScreenOf(ScreenManager.ScreenType Type)
	{
		return Screens.ScreenObj[(int)Type];
	}

	private void CreateMenuScreens()
	{
		GameObject Loading = ScreenOf(ScreenManager.ScreenType.Loading);
		// The loading label flashes through the tween TweenOnEnable sits beside.
		Add<TweenOnEnable>(Flash(Label("LoadingLabel", Loading, "Loading..").gameObject).gameObject);
		RandomTipGenerator Tips = Add<RandomTipGenerator>(Loading);
		Tips.TipLabel = Label("TipLabel", Loading);
		Tips.TipSprite = Sprite("TipIcon", Loading);
		Tips.TipList.Add(new Tip { TipMessage = "Accept jobs from the police radio to earn money!", TipSprite = "Radio" });
		Tips.TipList.Add(new Tip { TipMessage = "Exit your vehicle to collect stolen gems!", TipSprite = "Gem" });

		GameObject Menu = ScreenOf(ScreenManager.ScreenType.Menu);
		Add<SetTitleText>(Label("Title", Menu).gameObject);
		Add<CCTVCamTimeLabelUpdate>(Label("CCTVTime", Menu).gameObject);
		Buttons(Menu, Act.StartGameMap1, Act.StartGameMap2, Act.OptionsMenu, Act.ShowAboutDialog, Act.AboutJobs, Act.AboutMoney, Act.CoinScreenOpen, Act.PremiumUpgrade, Act.MoreGames);
		ButtonHandler UnlockAll = Button(Act.UnlockAllButtonPage, Menu);
		Add<UnlockAllMiniButtonHandler>(UnlockAll.gameObject).textLabel = Label("UnlockAllLabel", UnlockAll.gameObject);
		ButtonHandler RewardButton = Button(Act.WatchRewardAdvert, Menu);
		// It listens for the adverts on the always active UI root, so the in-game buttons follow
		// too while the menu is off.
		RewardAdsButtonHandler RewardAds = Add<RewardAdsButtonHandler>(Game.NGUIUIRoot.gameObject);
		RewardAds.RewardAdContainer = RewardButton.GetComponent<UISprite>();
		RewardAds.RewardAdBackground = RewardButton.GetComponent<UISprite>();
		RewardAds.RewardAdLabel = Label("RewardAdLabel", RewardButton.gameObject);
		RewardAds.RewardAdTween = Flash(RewardButton.gameObject);
		// Kept for CreateIngameScreen, which gives the same handler its in-game advert buttons, so
		// CreateMenuScreens must run first.
		RewardAdsHandler = RewardAds;

		GameObject BikeSelect = ScreenOf(ScreenManager.ScreenType.BikeSelect);
		Buttons(BikeSelect, Act.SelectBike, Act.CloseBikeSelect, Act.UnlockAllButtonPage, Act.CoinScreenOpen);
		string[] DragNames = { "BikeSelectDragArea", "BikeSelectLeft", "BikeSelectRight" };
		for (int i = 0; i < DragNames.Length; i++)
		{
			BikeSelectDragHandler Drag = Add<BikeSelectDragHandler>(Add<UISprite>(DragNames[i], BikeSelect).gameObject);
			Drag.HandlerScript = BikeSelection;
			// The loop index becomes ClickAction: the drag area 0, left 1 and right 2, so
			// DragNames must follow that enum's order.
			Drag.ActionWhenClicked = (BikeSelectDragHandler.ClickAction)i;
		}
		// Starts inactive; the controller price and bonus labels go under it while the touch
		// labels sit on the screen itself.
		GameObject PadOnly = Make("ControllerPrompts", BikeSelect, false);
		BikeSelection.BikeName = Label("BikeName", BikeSelect);
		BikeSelection.BikeDescription = Label("BikeDescription", BikeSelect);
		BikeSelection.BikePriceLabelTouch = Label("BikePrice", BikeSelect);
		BikeSelection.BikeBonusLabelTouch = Label("BikeBonus", BikeSelect);
		BikeSelection.BikePriceLabelController = Label("BikePriceController", PadOnly);
		BikeSelection.BikeBonusLabelController = Label("BikeBonusController", PadOnly);
		Player.MoneyUIVehicleSelectLabel = Label("Money", BikeSelect);
		Player.JobCompletedUIVehicleSelectLabel = Label("JobsCompleted", BikeSelect);
		BikeSelectUpdater Updater = Add<BikeSelectUpdater>(BikeSelect);
		Updater.MilesDrivenLabel = Label("MilesDriven", BikeSelect);
		for (int i = 0; i < VehicleList.Count; i++)
		{
			GameObject Row = Make("BikeOption" + i, BikeSelect);
			// Each row's lock overlay starts inactive and its car background active.
			GameObject Lock = Make("Lock" + i, Row, false), Car = Make("Car" + i, Row);
			BikeSelection.LockOverlays.Add(Lock.transform);
			Updater.BikeOptions.Add(new BikeSelection { UnlockMethodLabel = Label("UnlockMethod" + i, Lock), BottomLabel = Label("Bottom" + i, Car), TopSpeedValue = Label("TopSpeed" + i, Row), StrengthValue = Label("Strength" + i, Row), MileageValue = Label("Mileage" + i, Row), TopSpeedInnerBar = Add<UIWidget>("TopSpeedBar" + i, Row), StrengthInnerBar = Add<UIWidget>("StrengthBar" + i, Row), LockOverlay = Lock, BackgroundCar = Car });
		}
	}

	private RewardAdsButtonHandler RewardAdsHandler;

	private void CreateIngameScreen(IngameLabelManager IngameLabels)
	{
		GameObject Ingame = ScreenOf(ScreenManager.ScreenType.Ingame);
		Cameras.IngameUIPanel = Add<UIPanel>(Ingame);
		UIWidget LookArea = Add<UIWidget>("LookArea", Ingame);
		// The look area covers the whole screen, so a drag on it can start anywhere.
		LookArea.width = Screen.width;
		LookArea.height = Screen.height;
		Add<LookDragHandler>(LookArea.gameObject);
		Buttons(Ingame, Act.PauseGame, Act.AboutStatusWarnings);
		// Debug widgets start inactive and are collected in DebugButtons.
		Cameras.DebugTimescaleLabel = Label("DebugTimescale", Ingame, "", false);
		Game.DebugButtons.Add(Cameras.DebugTimescaleLabel.gameObject);
		Game.DebugButtons.Add(Button(Act.DebugPromptMission, Ingame, false).gameObject);
		Game.DebugButtons.Add(Button(Act.DebugCompleteMission, Ingame, false).gameObject);
		Game.DebugButtons.Add(Button(Act.DebugGetMoreMoney, Ingame, false).gameObject);
		Messages.MessageLabel = Label("IngameMessage", Ingame, "", false);

		DrivingUI = Make("DrivingUI", Ingame);
		Game.VehicleModeUI.Add(DrivingUI);
		Buttons(DrivingUI, Act.ExitVehicle, Act.ToggleSiren, Act.NextCameraAngle, Act.FlipVehicle, Act.DoRefuel);
		ButtonHandler ChangeVehicle = Button(Act.ShowBikeSelect, DrivingUI);
		Game.BikeSelectFlash = Flash(ChangeVehicle.gameObject);
		Vehicles.RepairButtonWrench = Button(Act.IngameVehicleRepair, DrivingUI, false).gameObject;
		Vehicles.IngameSpeedometerLabel = Label("Speedometer", DrivingUI);
		Vehicles.IngameTotalDriveDistanceLabel = Label("DriveDistance", DrivingUI);
		Vehicles.IngameSpeedometerInnerBar = Add<UIWidget>("SpeedometerBar", DrivingUI);
		Vehicles.AngryComment = Make("AngryComment", DrivingUI, false);
		Vehicles.AngryCommentLabel = Label("AngryCommentLabel", Vehicles.AngryComment);
		Vehicles.AngryCommentAnimation = Add<UISpriteAnimation>(Vehicles.AngryComment);
		Player.MoneyUIVehicleLabel = Label("Money", DrivingUI);
		IngameLabels.Labels.Add(Label("SirenLabel", DrivingUI));
		Fuel.FuelContainer = Add<UISprite>("FuelGauge", DrivingUI).gameObject;
		Fuel.FuelLabel = Label("FuelLevel", Fuel.FuelContainer);
		GameObject Status = Make("VehicleStatus", DrivingUI);
		foreach (FieldInfo Field in typeof(VehicleStatusUIParts).GetFields())
		{
			if (Field.FieldType == typeof(UISprite))
			{
				// Every UISprite field of VehicleStatusUIParts gets a sprite named after the
				// field, showing "Status" plus that name.
				Field.SetValue(Vehicles.VehicleStatusUI, Sprite(Field.Name, Status, "Status" + Field.Name));
			}
		}
		foreach (FieldInfo Field in typeof(VehicleStatusUIParts).GetFields())
		{
			if (Field.FieldType == typeof(UITweener))
			{
				// A UITweener field's sprite is the field with the same name less "Tween", so a
				// field XTween flashes the sprite made for X in the pass above; this pass needs
				// that one to have run.
				Field.SetValue(Vehicles.VehicleStatusUI, Flash(((UISprite)typeof(VehicleStatusUIParts).GetField(Field.Name.Replace("Tween", "")).GetValue(Vehicles.VehicleStatusUI)).gameObject));
			}
		}
		Game.ButtonPressControlsContainer = Make("ButtonControls", DrivingUI);
		// The pedals serve every control method; the turn buttons only the button controls
		foreach (VehicleAccelButtonManager.Type Pedal in Enum.GetValues(typeof(VehicleAccelButtonManager.Type)))
		{
			GameObject PedalParent = Pedal <= VehicleAccelButtonManager.Type.Break ? DrivingUI : Game.ButtonPressControlsContainer;
			// The Break value is named "Brake" in the scene, so it is tapped or pressed by that
			// name.
			Add<VehicleAccelButtonHandler>(Add<UISprite>(Pedal == VehicleAccelButtonManager.Type.Break ? "Brake" : Pedal.ToString(), PedalParent).gameObject).ButtonType = Pedal;
		}
		Game.ButtonSteerControlsContainer = Make("SteeringControls", DrivingUI, false);
		UISprite WheelSprite = Sprite("SteeringWheel", Game.ButtonSteerControlsContainer);
		// The wheel is 256 pixels both ways, so a drag on it starts 128 pixels above its centre.
		WheelSprite.width = WheelSprite.height = 256;
		Add<SteeringWheel>(WheelSprite.gameObject);
		// Tilt controls start inactive, and the right-handed layout starts active while the
		// left-handed one starts inactive.
		Game.TiltControlsContainer = Make("TiltControls", DrivingUI, false);
		Game.RightHandedObjects.Add(Make("RightHandedLayout", DrivingUI));
		Game.LeftHandedObjects.Add(Make("LeftHandedLayout", DrivingUI, false));
		ButtonHandler RewardDriving = Button(Act.WatchRewardAdvert_Ingame, DrivingUI);

		WalkingUI = Make("WalkingUI", Ingame, false);
		Game.WalkingModeUI.Add(WalkingUI);
		Vehicles.WalkingReturnToVehicleButton = Button(Act.EnterVehicle, WalkingUI).gameObject;
		// The button back to vehicle selection starts inactive, while the return-to-vehicle button
		// is active.
		Vehicles.WalkingReturnToVehicleSelectionButton = Button(Act.ShowBikeSelect, WalkingUI, false).gameObject;
		foreach (PlayerMovementButtonHandler.Type Move in Enum.GetValues(typeof(PlayerMovementButtonHandler.Type)))
		{
			Add<PlayerMovementButtonHandler>(Add<UISprite>(Move.ToString(), WalkingUI).gameObject).ButtonType = Move;
		}
		Joystick_NGUI Stick = Add<Joystick_NGUI>("Joystick", WalkingUI);
		Stick.Thumb = Point("Thumb", Stick.gameObject, Vector3.zero);
		Player.MoneyUIPlayerLabel = Label("Money", WalkingUI);
		Player.DamageScreen = Sprite("DamageScreen", WalkingUI);
		// The damage screen starts fully transparent.
		Player.DamageScreen.alpha = 0f;
		GameObject ActiveWeapon = Make("ActiveWeapon", WalkingUI);
		Screens.ActiveWeapon = ActiveWeapon;
		Player.AttackButtons.Add(Button(Act.WeaponAttack, ActiveWeapon).GetComponent<UISprite>());
		ButtonHandler OpenWeapons = Button(Act.OpenWeaponSelection, ActiveWeapon);
		Player.EquippedWeaponIconUI = Sprite("WeaponIcon", ActiveWeapon);
		Player.EquippedWeaponNameUI = Label("WeaponName", ActiveWeapon);
		Player.EquippedWeaponAmmoUI = Label("WeaponAmmo", ActiveWeapon);
		ButtonHandler RewardWalking = Button(Act.WatchRewardAdvert_Ingame, WalkingUI);

		GameObject WeaponPanel = Make("WeaponSelection", Ingame, false);
		Screens.WeaponSelection = WeaponPanel;
		Button(Act.CloseWeaponSelection, WeaponPanel);
		Player.MoneyUIShopLabel = Label("Money", WeaponPanel);
		// The grid is where the weapon icons appear; Build counts its children.
		Player.WeaponSelectContainer = Add<UIWidget>("WeaponGrid", WeaponPanel).transform;
		GameObject WeaponIcon = Make("WeaponIcon", Prefabs);
		Add<UISprite>(WeaponIcon);
		WeaponIconHandler IconHandler = Add<WeaponIconHandler>(WeaponIcon);
		IconHandler.Icon = Sprite("Icon", WeaponIcon);
		IconHandler.Name = Label("Name", WeaponIcon);
		IconHandler.Price = Label("Price", WeaponIcon);
		IconHandler.BottomBG = Sprite("BottomBG", WeaponIcon);
		Player.WeaponSelectPrefab = WeaponIcon;
		// The armor and more-coins buttons are made under Prefabs as templates for PlayerManager.
		ButtonHandler Armor = Button(Act.PurchaseArmor, Prefabs);
		Add<ArmorPriceLabelHandler>(Label("ArmorPrice", Armor.gameObject).gameObject);
		Player.ArmorPrefab = Armor.gameObject;
		Player.MoreCoinsPrefab = Button(Act.CoinScreenOpen, Prefabs).gameObject;

		RewardAdsHandler.RewardAdButtonIngameDriving = RewardDriving.GetComponent<UISprite>();
		RewardAdsHandler.RewardAdLabelIngameDriving = Label("RewardAdLabel", RewardDriving.gameObject);
		RewardAdsHandler.RewardAdButtonIngameWalking = RewardWalking.GetComponent<UISprite>();
		RewardAdsHandler.RewardAdLabelIngameWalking = Label("RewardAdLabel", RewardWalking.gameObject);
		foreach (ButtonHandler RewardIngame in new[] { RewardDriving, RewardWalking })
		{
			// Unlike the menu's reward button, whose flash is made disabled, these two start
			// flashing, each with a yellow and a green colour pair.
			Flash(RewardIngame.gameObject).enabled = true;
			SetButtonTweenColor Colors = Add<SetButtonTweenColor>(RewardIngame.gameObject);
			Colors.Colors.Add(new ColorGroups { StartColor = Color.white, EndColor = Color.yellow, AnalyticsName = "Yellow" });
			Colors.Colors.Add(new ColorGroups { StartColor = Color.white, EndColor = Color.green, AnalyticsName = "Green" });
		}

		GameObject MissionUI = Make("MissionUI", Ingame);
		Missions.MissionPromptContainer = Make("MissionPrompt", MissionUI, false);
		Missions.MissionPromptLabel = Label("MissionPromptLabel", Missions.MissionPromptContainer);
		Missions.MissionPromptIcon = Sprite("MissionPromptIcon", Missions.MissionPromptContainer);
		Buttons(Missions.MissionPromptContainer, Act.AcceptMission, Act.DeclineMission);
		Missions.MissionArrowContainer = Make("MissionArrow", MissionUI, false);
		UISprite Arrow = Sprite("GPSArrow", Missions.MissionArrowContainer, "Arrow");
		Missions.MissionArrowTransform = Arrow.transform;
		Missions.MissionDistanceLabel = Label("MissionDistance", Missions.MissionArrowContainer);
		Missions.MissionBriefContainer = Make("MissionBrief", MissionUI, false);
		Missions.MissionBriefLabel = Label("MissionBriefLabel", Missions.MissionBriefContainer);
		Missions.MissionBriefIcon = Sprite("MissionBriefIcon", Missions.MissionBriefContainer);
		Missions.MissionTimeContainer = Make("MissionTime", MissionUI, false);
		Missions.MissionTimeRemainingLabel = Label("MissionTimeRemaining", Missions.MissionTimeContainer);
		Missions.MissionTimeRemainingInner = Sprite("MissionTimeBar", Missions.MissionTimeContainer);
		Missions.MissionSuspectStatusContainer = Make("MissionSuspectStatus", MissionUI, false);
		Missions.MissionSuspectStatusTitleLabel = Label("SuspectStatusTitle", Missions.MissionSuspectStatusContainer);
		Missions.MissionSuspectStatusValueLabel = Label("SuspectStatusValue", Missions.MissionSuspectStatusContainer);
		Missions.MissionSuspectStatusInner = Sprite("SuspectStatusBar", Missions.MissionSuspectStatusContainer);
		Missions.MissionRemainingStats = Make("MissionRemainingStats", MissionUI, false);
		Missions.MissionRemainingStatsEnemyLabel = Label("EnemiesRemaining", Missions.MissionRemainingStats);
		Missions.MissionRemainingStatsHostagesLabel = Label("HostagesRemaining", Missions.MissionRemainingStats);
		Missions.DebugMissionInfoLabel = Label("DebugMissionInfo", MissionUI, "", false);
		Missions.TutorialContainer = Make("Tutorials", MissionUI);
		// Ten touch and ten controller tutorial slots, all inactive, so ids 0 to 9 exist;
		// CreateControllerParts fills controller slots 1, 3 and 4.
		for (int i = 0; i < 10; i++)
		{
			Missions.TutorialsTouch.Add(Make("TutorialTouch" + i, Missions.TutorialContainer, false));
			Missions.TutorialsController.Add(Make("TutorialController" + i, Missions.TutorialContainer, false));
		}

		string[] GroupNames = { "ReturnVehicle", "VehicleSelect", "ResetVehicle", "GPSArrow", "ChangeWeapon", "ExitVehicle" };
		// Group names and widgets are paired by index; FlipVehicle and ExitVehicle are found by
		// the names Button gave them.
		GameObject[] GroupWidgets = { Vehicles.WalkingReturnToVehicleButton, Vehicles.WalkingReturnToVehicleSelectionButton, DrivingUI.transform.Find("FlipVehicle").gameObject, Arrow.gameObject, OpenWeapons.gameObject, DrivingUI.transform.Find("ExitVehicle").gameObject };
		for (int i = 0; i < GroupNames.Length; i++)
		{
			TweenGroup Group = new TweenGroup { GroupName = GroupNames[i] };
			Group.Tweens.Add(Flash(GroupWidgets[i]));
			Tweens.TweenGroups.Add(Group);
		}
	}

	private void CreateOtherScreens(MoreCoinsScreenManager MoreCoins)
	{
		Buttons(ScreenOf(ScreenManager.ScreenType.Pause), Act.UnPauseGame, Act.GoMainMenu, Act.OptionsMenu, Act.ChangeControls);
		ScreenOptionHighlightHandler PauseHighlight = Add<ScreenOptionHighlightHandler>(ScreenOf(ScreenManager.ScreenType.Pause));
		PauseHighlight.ScreenType = ScreenManager.ScreenType.Pause;
		// Inactive buttons are included, so the pause highlight lists every pause button.
		foreach (ButtonHandler PauseButton in ScreenOf(ScreenManager.ScreenType.Pause).GetComponentsInChildren<ButtonHandler>(true))
		{
			PauseHighlight.Buttons.Add(new ScreenButtons { ButtonSprite = PauseButton.GetComponent<UISprite>(), ButtonEvent = PauseButton });
		}
		Buttons(ScreenOf(ScreenManager.ScreenType.Backscreen), Act.BackscreenResume, Act.BackscreenQuit, Act.BackscreenRate, Act.MoreGames);
		Add<DisplaySquareGoogleBannerSelfPos>(Add<UIWidget>("SquareAd", ScreenOf(ScreenManager.ScreenType.Backscreen)).gameObject);
		Buttons(ScreenOf(ScreenManager.ScreenType.OutOfFuel), Act.DoRefuel, Act.CoinScreenOpen, Act.PremiumUpgrade, Act.GoMainMenu);
		Buttons(ScreenOf(ScreenManager.ScreenType.ControlSelectAdvanced), Act.SelectJoystickControls, Act.SelectSteeringControls, Act.SelectTiltControls);
		Buttons(ScreenOf(ScreenManager.ScreenType.OutOfHealth), Act.CoinScreenOpen, Act.GoMainMenu);

		GameObject Unlock = ScreenOf(ScreenManager.ScreenType.UnlockEverything);
		Buttons(Unlock, Act.UnlockEverythingPurchase, Act.ShowBikeSelect);
		Offer.timeRemainingLabel = Label("OfferTimeRemaining", Unlock);
		Offer.priceLabelTouch = Label("OfferPrice", Unlock);
		// The controller price label sits under its own inactive ControllerPrompts object.
		Offer.priceLabelController = Label("OfferPriceController", Make("ControllerPrompts", Unlock, false));

		GameObject Coins = ScreenOf(ScreenManager.ScreenType.MoreCoins);
		Buttons(Coins, Act.CoinPack1, Act.CoinPack2, Act.CoinPack3, Act.CoinPack4, Act.CoinScreenClose);
		MoreCoins.MessageLabel = Label("MoreCoinsMessage", Coins);
		Offer.timeRemainingLabelMoreMoney = Label("OfferTimeRemaining", Coins);

		GameObject Options = ScreenOf(ScreenManager.ScreenType.Options);
		Buttons(Options, Act.OptionsBack, Act.ShowAboutDialog);
		// The handed-mode label is a child of its toggle button.
		Game.HandedModeLabel = Label("HandedModeLabel", Button(Act.ToggleHandedMode, Options).gameObject);
		Game.DebugButtons.Add(Button(Act.DebugNukeDataAndPurchases, Options, false).gameObject);
		foreach (ToggleButtonHandler.ToggleAction Action in Enum.GetValues(typeof(ToggleButtonHandler.ToggleAction)))
		{
			// One toggle per ToggleAction, named "Toggle" plus the action, with a CheckCross
			// sprite child.
			ToggleButtonHandler Toggle = Add<ToggleButtonHandler>(Add<UISprite>("Toggle" + Action, Options).gameObject);
			Toggle.ButtonAction = Action;
			Toggle.CheckCrossSprite = Sprite("CheckCross", Toggle.gameObject);
		}
		GameObject Bar = Make("SensitivityBar", Options);
		// The sensitivity bar is a 400-pixel widget with a scroll bar.
		Add<UIWidget>(Bar).width = 400;
		Add<UIScrollBar>(Bar);
		Add<SensitivityBarHandler>(Bar);
	}

	/// <summary>
	/// What a game controller or the keyboard uses: the job prompt's Accept and Decline labels, the
	/// hints that name the button to press, the controller-only and touch-only objects GameManager
	/// swaps, and a highlight on each screen a controller must get through.
	/// </summary>
	private void CreateControllerParts()
	{
		foreach (Act Type in new[] { Act.AcceptMission, Act.DeclineMission })
		{
			// Each prompt label is made inside the button of the same action, found by the name
			// Button gave it, and starts hidden.
			UILabel Prompt = Label(Type + "Prompt", Missions.MissionPromptContainer.transform.Find(Type.ToString()).gameObject, "", false);
			Add<ControllerPrompt>(Prompt.gameObject).Action = Type == Act.AcceptMission ? ControllerPrompt.ButtonAction.AcceptMission : ControllerPrompt.ButtonAction.DeclineMission;
			Game.ControllerInputEnableObjects.Add(Prompt.gameObject);
		}
		// These parents are the inactive ControllerPrompts objects made with the controller price
		// labels, so each whole group is switched.
		Game.ControllerInputEnableObjects.Add(BikeSelection.BikePriceLabelController.transform.parent.gameObject);
		Game.ControllerInputEnableObjects.Add(Offer.priceLabelController.transform.parent.gameObject);
		Game.ControllerInputDisableObjects.AddRange(new[] { Game.ButtonPressControlsContainer, Game.ButtonSteerControlsContainer, Game.TiltControlsContainer, BikeSelection.BikePriceLabelTouch.gameObject, BikeSelection.BikeBonusLabelTouch.gameObject, Offer.priceLabelTouch.gameObject });

		// The hints the mission shows by id: 1 get out for the shootout, 3 back in (a job done, or on foot in one), 4 after one failed
		string[] Hints = { "Press [KEY] to get out and take down the suspect!", "Press [KEY] to get back in the car.", "Job failed! Press [KEY] to get back in the car." };
		int[] HintIds = { 1, 3, 4 };
		ControllerButtonPromptTutorial.PromptType[] HintTypes = { ControllerButtonPromptTutorial.PromptType.GetOut, ControllerButtonPromptTutorial.PromptType.GetBackInPass, ControllerButtonPromptTutorial.PromptType.GetBackInFail };
		for (int i = 0; i < Hints.Length; i++)
		{
			// HintIds pick the controller tutorial slots made in CreateIngameScreen; Hints,
			// HintIds and HintTypes are paired by the same index.
			GameObject Hint = Missions.TutorialsController[HintIds[i]];
			Add<UILabel>(Hint).text = Hints[i];
			Add<ControllerButtonPromptTutorial>(Hint).Type = HintTypes[i];
		}

		GameObject Options = ScreenOf(ScreenManager.ScreenType.Options);
		// With no action list, the menu's highlight takes the buttons whose own flag is on at this
		// point.
		Highlight(ScreenOf(ScreenManager.ScreenType.Menu), ScreenManager.ScreenType.Menu);
		// The sensitivity bar gets a sprite and joins the options highlight as the
		// turn-sensitivity entry.
		Highlight(Options, ScreenManager.ScreenType.Options).Buttons.Add(new ScreenButtons { ButtonSprite = Add<UISprite>(Options.transform.Find("SensitivityBar").gameObject), IsTurnSensitivity = true });
		// On vehicle selection only the SelectBike button is highlighted.
		Highlight(ScreenOf(ScreenManager.ScreenType.BikeSelect), ScreenManager.ScreenType.BikeSelect, Act.SelectBike);
		foreach (ScreenManager.ScreenType Type in new[] { ScreenManager.ScreenType.ControlSelectAdvanced, ScreenManager.ScreenType.Backscreen, ScreenManager.ScreenType.UnlockEverything, ScreenManager.ScreenType.MoreCoins })
		{
			Highlight(ScreenOf(Type), Type);
		}
		// Each layout of the popup has its own, awake only while that layout is shown: Yes with the No beside it, and Ok
		ScreenOptionHighlightHandler YesNo = Highlight(Popup.YesContainer, ScreenManager.ScreenType.Unknown);
		// The No button lives in its own container, so it is added by hand after the Yes button
		// the highlight found inside YesContainer.
		ButtonHandler No = Popup.NoContainer.GetComponentInChildren<ButtonHandler>(true);
		YesNo.Buttons.Add(new ScreenButtons { ButtonSprite = No.GetComponent<UISprite>(), ButtonEvent = No });
		YesNo.IsPopupMessage = Highlight(Popup.OkContainer, ScreenManager.ScreenType.Unknown).IsPopupMessage = true;
	}

	/// <summary>
	/// A controller highlight over the buttons of that object (those of the given actions, or all
	/// that are shown), in the order they were made.
	/// </summary>
	private static ScreenOptionHighlightHandler Highlight(GameObject ScreenObj, ScreenManager.ScreenType Type, params Act[] Only)
	{
		ScreenOptionHighlightHandler Handler = Add<ScreenOptionHighlightHandler>(ScreenObj);
		Handler.ScreenType = Type;
		// Inactive children and the object itself are searched, in creation order.
		foreach (ButtonHandler Option in ScreenObj.GetComponentsInChildren<ButtonHandler>(true))
		{
			// With no actions given, a button is taken when its own flag is on, even under an
			// inactive screen; with actions, it is taken by action whatever its flag.
			if (Only.Length == 0 ? Option.gameObject.activeSelf : Array.IndexOf(Only, Option.ButtonActionType) >= 0)
			{
				Handler.Buttons.Add(new ScreenButtons { ButtonSprite = Option.GetComponent<UISprite>(), ButtonEvent = Option });
			}
		}
		return Handler;
	}

	private void CreatePopup(GameObject UIObj)
	{
		// The popup and its Yes, No and Ok layouts all start hidden.
		Popup.Container = Make("Popup", UIObj, false);
		Popup.TitleLabel = Label("PopupTitle", Popup.Container);
		Popup.BodyLabel = Label("PopupBody", Popup.Container);
		Popup.YesContainer = Make("Yes", Popup.Container, false);
		Popup.YesLabel = Label("YesLabel", Button(Act.PopupMessageYesButton, Popup.YesContainer).gameObject);
		Popup.NoContainer = Make("No", Popup.Container, false);
		Popup.NoLabel = Label("NoLabel", Button(Act.PopupMessageNoButton, Popup.NoContainer).gameObject);
		Popup.OkContainer = Make("Ok", Popup.Container, false);
		// The Ok button uses the Yes action, so it answers as Yes does.
		Popup.OkLabel = Label("OkLabel", Button(Act.PopupMessageYesButton, Popup.OkContainer).gameObject);
		Popup.ClickBlockWidget = Add<UIWidget>("ClickBlock", Popup.Container, false);
		// Shown for the popup's click block time, then faded out once and hidden
		TweenColor FadeOut = Add<TweenColor>(Popup.ClickBlockWidget.gameObject);
		// The fade runs 0.25 s to fully clear and starts disabled.
		FadeOut.duration = 0.25f;
		FadeOut.to = Color.clear;
		FadeOut.enabled = false;
		Popup.ClickBlockTween = FadeOut;
	}
	#endregion
}
