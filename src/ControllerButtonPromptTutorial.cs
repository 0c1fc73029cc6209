/*
 * Each time the label is enabled, it replaces the "[KEY]" placeholder in its text with the button
 * for the current controller type. The leave-vehicle and re-enter prompts share one button, and
 * the hose prompt uses another.
 */
using System;
using UnityEngine;


public class ControllerButtonPromptTutorial : MonoBehaviour
{
	private void Awake()
	{
		// The UILabel must be on the same GameObject.
		this.SelfLabel = base.GetComponent<UILabel>();
	}


	private void OnEnable()
	{
		// The text is rewritten in place, so after the first replacement the placeholder is gone
		// and later enables don't change the label, even if the controller type has changed.
		switch (this.Type)
		{
		case ControllerButtonPromptTutorial.PromptType.GetOut:
		case ControllerButtonPromptTutorial.PromptType.GetBackInPass:
		case ControllerButtonPromptTutorial.PromptType.GetBackInFail:
			switch (InputManager.Instance.MainController.Type)
			{
			case InputManager.ButtonMapType.Keyboard:
				this.SelfLabel.text = this.SelfLabel.text.Replace("[KEY]", "[[c]C[/c]]");
				break;
			case InputManager.ButtonMapType.Xbox:
				this.SelfLabel.text = this.SelfLabel.text.Replace("[KEY]", "[[c]Y[/c]]");
				break;
			case InputManager.ButtonMapType.Sony:
				this.SelfLabel.text = this.SelfLabel.text.Replace("[KEY]", "[[c]TRIANGLE[/c]]");
				break;
			case InputManager.ButtonMapType.Amazon:
				this.SelfLabel.text = this.SelfLabel.text.Replace("[KEY]", "[[c]Y[/c]]");
				break;
			case InputManager.ButtonMapType.Default:
				this.SelfLabel.text = this.SelfLabel.text.Replace("[KEY]", "[[c]BTN_TOP or C[/c]]");
				break;
			}
			break;
		case ControllerButtonPromptTutorial.PromptType.TurnOnHose:
			switch (InputManager.Instance.MainController.Type)
			{
			case InputManager.ButtonMapType.Keyboard:
				this.SelfLabel.text = this.SelfLabel.text.Replace("[KEY]", "[[c]Q[/c]]");
				break;
			case InputManager.ButtonMapType.Xbox:
				this.SelfLabel.text = this.SelfLabel.text.Replace("[KEY]", "[[c]B[/c]]");
				break;
			case InputManager.ButtonMapType.Sony:
				this.SelfLabel.text = this.SelfLabel.text.Replace("[KEY]", "[[c]CIRCLE[/c]]");
				break;
			case InputManager.ButtonMapType.Amazon:
				this.SelfLabel.text = this.SelfLabel.text.Replace("[KEY]", "[[c]B[/c]]");
				break;
			case InputManager.ButtonMapType.Default:
				this.SelfLabel.text = this.SelfLabel.text.Replace("[KEY]", "[[c]BTN_RIGHT or Q[/c]]");
				break;
			}
			break;
		}
	}


	private UILabel SelfLabel;


	public ControllerButtonPromptTutorial.PromptType Type;


	/// <summary>
	/// Picks which button mapping the placeholder receives.
	/// </summary>
	public enum PromptType
	{
		GetOut,

		TurnOnHose,

		GetBackInPass,

		GetBackInFail
	}
}
