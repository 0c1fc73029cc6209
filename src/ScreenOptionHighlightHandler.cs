/*
 * Lets a controller move a highlight over a screen's or popup's buttons and confirm the
 * highlighted one. Awake records each button's colour, and ChangeSelection tints the selected
 * button and restores every other button to that colour. Update acts only while this handler's
 * screen or popup is in front. It either moves the selection with wrap-around, passes turn input
 * to the sensitivity bar, or fires the button's controller-select handler. When the controller
 * stops being active, the highlight is cleared, and IsSetup makes the next active frame start
 * again from StartingSelection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ScreenButtons
{
	/// <summary>
	/// Captured in Awake so that ChangeSelection can undo the highlight tint.
	/// </summary>
	public Color DefaultColor { get; set; }

	public UISprite				ButtonSprite;
	public ButtonHandler		ButtonEvent;

	/// <summary>
	/// While this button is highlighted, horizontal turn input changes the sensitivity bar instead
	/// of moving the selection.
	/// </summary>
	public bool					IsTurnSensitivity;

	public UITexture			IASTexture;
	public IAS_Handler			IASHandler;
}

public class ScreenOptionHighlightHandler : MonoBehaviour
{
	#region Functions
	
	private void Awake()
	{
		for (int i = 0; i < Buttons.Count; i++)
		{
			if (Buttons[i].ButtonSprite != null)
			{
				Buttons[i].DefaultColor = Buttons[i].ButtonSprite.color;
			}
			else if (Buttons[i].IASTexture != null)
			{
				Buttons[i].DefaultColor = Buttons[i].IASTexture.color;
			}
		}
	}
	
	private void OnEnable()
	{
		// IsSetup stays false on both paths, so the first frame with an active controller
		// re-applies StartingSelection.
		IsSetup = false;
		SelectedID = StartingSelection;

		if (InputManager.Instance.IsControllerAvailable)
		{
			ChangeSelection();
		}
		else
		{
			// An index of -1 matches no button, so ChangeSelection restores every button to its
			// default colour.
			SelectedID = -1;
			ChangeSelection();
			IsSetup = false;
		}
	}

	private void Update()
	{
		// A screen handler is ignored while any popup is shown or while its screen is not topmost.
		// A popup handler works only while the popup is shown.
		if (!IsPopupMessage)
		{
			if (MessagePopupManager.Instance.Container.activeSelf)
			{
				return;
			}

			if (!ScreenManager.Instance.IsScreenTopmost(ScreenType))
			{
				return;
			}
		}
		else
		{
			if (!MessagePopupManager.Instance.Container.activeSelf)
			{
				return;
			}
		}

		if (InputManager.Instance.IsControllerActive)
		{
			// IsSetup is false after enabling or after a spell without controller input.
			if (!IsSetup)
			{
				SelectedID = StartingSelection;
				ChangeSelection();
			}

			// No button can take the highlight yet (an image still loading), so there is nothing
			// to move or confirm.
			if (SelectedID < 0)
			{
				return;
			}

			if (Buttons[SelectedID].IsTurnSensitivity)
			{
				float Delta = InputManager.Instance.GetHorizontalTurn();
				// When there is turn input, it takes this frame and navigation waits.
				if (!Mathf.Approximately(Delta, 0))
				{
					SensitivityBarHandler.Instance.ForceChangeProgressBar(Delta);
					return;
				}
			}

			float NavigationAxis = InputManager.Instance.GetMenuNavigation();
			bool  ConfirmButton  = InputManager.Instance.GetMenuConfirm();
			if (NavigationAxis > 0)
			{
				SelectedID += 1;
				// This wraps the selection: with 4 buttons, moving on from index 3 goes to 0, and
				// moving back from 0 goes to 3.
				SelectedID = (SelectedID > Buttons.Count - 1) ? 0 : SelectedID;

				ChangeSelection();
			}
			else if (NavigationAxis < 0)
			{
				SelectedID -= 1;
				SelectedID = (SelectedID < 0) ? Buttons.Count - 1 : SelectedID;

				// Passing -1 makes ChangeSelection skip unloaded image buttons backwards, in the
				// direction of travel.
				ChangeSelection(-1);
			}
			else if (ConfirmButton)
			{
				if (Buttons[SelectedID].ButtonEvent != null)
				{
					Buttons[SelectedID].ButtonEvent.OnControllerSelect();
				}
				else if (Buttons[SelectedID].IASHandler != null)
				{
					Buttons[SelectedID].IASHandler.OnControllerSelect();
				}
			}
		}
		else
		{
			// The highlight is cleared once, when the controller goes idle.
			if (IsSetup)
			{
				SelectedID = -1;
				ChangeSelection();
			}

			IsSetup = false;
		}
	}

	public void ChangeSelection(int Direction = 1)
	{
		// On Android TV builds, an image button whose texture has not loaded is skipped by
		// moving on in the direction of travel, wrapping at either end. If that comes back to the
		// first button looked at, no button can take the highlight, so it is cleared instead.
		if (SelectedID >= 0 && GameManager.Instance.IsAndroidTVBuild)
		{
			int PreviousSelected = SelectedID;
			for (int i = 0; i < Buttons.Count; i++)
			{
				// Only the entry at the current SelectedID is tested, and a sprite button always
				// accepts the highlight.
				if (i == SelectedID)
				{
					if (Buttons[i].ButtonSprite != null)
					{
						continue;
					}
					else if (Buttons[i].IASTexture != null && Buttons[i].IASTexture.mainTexture == null)
					{
						SelectedID += Direction;
						SelectedID = (SelectedID > Buttons.Count - 1) ? 0 : ((SelectedID < 0) ? Buttons.Count - 1 : SelectedID);

						if (SelectedID == PreviousSelected)
						{
							SelectedID = -1;
							ChangeSelection();

							IsSetup = false;
							return;
						}
						// The new index is looked at from the start, wherever it is.
						i = -1;
					}
				}
			}
		}

		for (int i = 0; i < Buttons.Count; i++)
		{
			if (Buttons[i].ButtonSprite != null)
			{
				Buttons[i].ButtonSprite.color = (i == SelectedID) ? new Color(0.53f, 0.25f, 0f, 0.59f) : Buttons[i].DefaultColor;
			}
			else if (Buttons[i].IASTexture != null)
			{
				Buttons[i].IASTexture.color = (i == SelectedID) ? new Color(0.89f, 0.6f, 0.24f, 1f) : Buttons[i].DefaultColor;
			}
		}

		// This marks the highlight as applied, so Update does not reset it to StartingSelection.
		IsSetup = true;
	}
	
	#endregion

	#region Vars
	
	public int					StartingSelection;
	public bool					IsPopupMessage;
	
	public ScreenManager.ScreenType ScreenType;
	
	private int					 SelectedID;
	private bool				 IsSetup;
	public List<ScreenButtons>	 Buttons = new List<ScreenButtons>();
	
	#endregion
}
