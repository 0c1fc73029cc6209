/*
 * Drives the accept and decline buttons of a mission prompt for controller input. On enable it
 * labels the button for the current controller type, and each frame it polls input and calls the
 * parent ButtonHandler's OnControllerSelect as if the button were pressed. A decline prompt claims
 * GameManager.IsBackButtonBusy while it is shown and releases it on use or when disabled.
 */
using System;
using UnityEngine;


public class ControllerPrompt : MonoBehaviour
{
	private void Awake()
	{
		this.SelfLabel = base.GetComponent<UILabel>();
		// Update needs a ButtonHandler somewhere up the parent chain.
		this.ParentButtonHandler = base.GetComponentInParent<ButtonHandler>();
	}


	private void OnEnable()
	{
		switch (this.Action)
		{
		case ControllerPrompt.ButtonAction.AcceptMission:
			// Amazon, Default and unknown types show a one-time toast saying a DPAD controller is
			// needed.
			switch (InputManager.Instance.MainController.Type)
			{
			case InputManager.ButtonMapType.Keyboard:
				this.SelfLabel.text = "Accept [[c]LSHIFT[/c]]";
				break;
			case InputManager.ButtonMapType.Xbox:
			case InputManager.ButtonMapType.Sony:
				this.SelfLabel.text = "Accept [[c]LB[/c]]";
				break;
			case InputManager.ButtonMapType.Amazon:
			case InputManager.ButtonMapType.Default:
				this.SelfLabel.text = "Accept [[c]LB[/c]]";
				if (!this.HasPromptedDpadRequirement)
				{
					JarLoader.DisplayToastMessage("Note: A DPAD controller is required to play missions!");
					this.HasPromptedDpadRequirement = true;
				}
				break;
			default:
				this.SelfLabel.text = "Accept [[c]LB[/c]]";
				if (!this.HasPromptedDpadRequirement)
				{
					JarLoader.DisplayToastMessage("Note: A DPAD controller is required to play missions!");
					this.HasPromptedDpadRequirement = true;
				}
				break;
			}
			break;
		case ControllerPrompt.ButtonAction.DeclineMission:
			// Claims the back button while the decline prompt is showing; it is released when a
			// prompt is used or the prompt is hidden some other way (OnDisable).
			GameManager.Instance.IsBackButtonBusy = true;
			switch (InputManager.Instance.MainController.Type)
			{
			case InputManager.ButtonMapType.Keyboard:
				this.SelfLabel.text = "Decline [[c]ESC[/c]]";
				break;
			case InputManager.ButtonMapType.Xbox:
			case InputManager.ButtonMapType.Sony:
			case InputManager.ButtonMapType.Amazon:
				this.SelfLabel.text = "Decline [[c]RB[/c]]";
				break;
			case InputManager.ButtonMapType.Default:
				this.SelfLabel.text = "Decline [[c]BACK[/c]]";
				break;
			default:
				this.SelfLabel.text = "Decline [[c]BACK[/c]]";
				break;
			}
			break;
		}
	}


	/// <summary>
	/// Frees the back button however the decline prompt is hidden.
	/// </summary>
	private void OnDisable()
	{
		if (this.Action == ControllerPrompt.ButtonAction.DeclineMission)
		{
			GameManager.Instance.IsBackButtonBusy = false;
		}
	}


	private void Update()
	{
		switch (this.Action)
		{
		case ControllerPrompt.ButtonAction.AcceptMission:
			// Accept polls the left bumper for every controller type.
			if (InputManager.Instance.GetLeftBumperButton())
			{
				this.ParentButtonHandler.OnControllerSelect();
				// Clearing the flag here also frees the back button that a sibling decline prompt
				// claimed.
				GameManager.Instance.IsBackButtonBusy = false;
			}
			break;
		case ControllerPrompt.ButtonAction.DeclineMission:
			switch (InputManager.Instance.MainController.Type)
			{
			case InputManager.ButtonMapType.Keyboard:
				if (InputManager.Instance.GetBackscreenKey())
				{
					this.ParentButtonHandler.OnControllerSelect();
					GameManager.Instance.IsBackButtonBusy = false;
				}
				break;
			case InputManager.ButtonMapType.Xbox:
			case InputManager.ButtonMapType.Sony:
			case InputManager.ButtonMapType.Amazon:
				// Xbox, Sony and Amazon decline on the right bumper, as their label reads, or back;
				// other types only on back.
				if (InputManager.Instance.GetRightBumperButton() || InputManager.Instance.GetBackscreenKey())
				{
					this.ParentButtonHandler.OnControllerSelect();
					GameManager.Instance.IsBackButtonBusy = false;
				}
				break;
			case InputManager.ButtonMapType.Default:
				if (InputManager.Instance.GetBackscreenKey())
				{
					this.ParentButtonHandler.OnControllerSelect();
					GameManager.Instance.IsBackButtonBusy = false;
				}
				break;
			default:
				if (InputManager.Instance.GetBackscreenKey())
				{
					this.ParentButtonHandler.OnControllerSelect();
					GameManager.Instance.IsBackButtonBusy = false;
				}
				break;
			}
			break;
		}
	}


	public ControllerPrompt.ButtonAction Action;


	private UILabel SelfLabel;


	private ButtonHandler ParentButtonHandler;


	/// <summary>
	/// Set once per component and never reset, so the toast shows at most once for each instance.
	/// </summary>
	private bool HasPromptedDpadRequirement;


	public enum ButtonAction
	{
		AcceptMission,

		DeclineMission
	}
}
