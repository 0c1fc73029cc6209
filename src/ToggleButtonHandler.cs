/*
 * Each instance drives one settings toggle chosen by ButtonAction, and shows its state as a
 * checkmark or cross sprite. Clicking flips the chosen setting directly and then refreshes the
 * sprite. Fast graphics instead opens a Yes/No popup, whose callbacks apply and save the change.
 * Fast-graphics analytics events are labelled tier1 only for Tier1, and tier2+ for any other tier.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class ToggleButtonHandler : MonoBehaviour
{
	#region Enums
	public enum ToggleAction
	{
		AimAssist,
		Sound,
		Music,
		Notifications,
		Tutorials,
		Debug,
		FastGraphics
	}
	#endregion
	
	#region Functions
	private void OnEnable()
	{
		UpdateCheckboxState();
	}
	
	private void OnClick()
	{
		switch (ButtonAction)
		{
			case ToggleAction.AimAssist:
				GameManager.Instance.SetAimAssist(!GameManager.Instance.UseAimAssist);

				// The explanation popup appears only when aim assist has just been turned on.
				if (GameManager.Instance.UseAimAssist)
				{
					MessagePopupManager.Instance.ShowMessage("Aim Assist Enabled!", "Aim Assist will help aim at enemies by automatically following their movement after you aim at them.");
				}
				break;
					
			case ToggleAction.Sound:
				SoundManager.Instance.SetSoundEnabled(!SoundManager.Instance.SoundEnabled);
				break;
					
			case ToggleAction.Music:
				SoundManager.Instance.SetMusicEnabled(!SoundManager.Instance.MusicEnabled);
				break;
					
			case ToggleAction.Notifications:
				GameManager.Instance.SetNotifcationsEnabled(!GameManager.Instance.IsNotificationsEnabled());
				break;

			case ToggleAction.Tutorials:
				SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial = !SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial;
				// Turning tutorials back on also resets the individual hint and tip flags so that
				// they show again, and the analytics data is saved either way.
				if (SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial)
				{
					SaveDataManager.Instance.PlayerAnalytics.HasBeenNotifiedAboutBikeSelect = false;
					SaveDataManager.Instance.PlayerAnalytics.HasHadCameraDoubleTapHint		= false;
					SaveDataManager.Instance.PlayerAnalytics.DoShowHandcuffTutorial			= true;
					SaveDataManager.Instance.PlayerAnalytics.HasShownVehicleArmorTip		= false;
					SaveDataManager.Instance.PlayerAnalytics.HadHadNonLethalForceTip		= false;
					SaveDataManager.Instance.PlayerAnalytics.HasHadGunPurchasePopup			= false;
					SaveDataManager.Instance.PlayerAnalytics.HasHadResetVehicleHint			= false;
				}

				SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
				break;

			case ToggleAction.Debug:
				SaveDataManager.Instance.PlayerAnalytics.DebugMode = !SaveDataManager.Instance.PlayerAnalytics.DebugMode;
				SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

				// The flag is saved before GameManager is told, so it is already persisted when
				// GameManager reacts.
				GameManager.Instance.OnDebugModeChanged();
				break;

			// Fast graphics is not changed here. The popup's Yes callbacks set and save it and
			// refresh the sprite, and the No callbacks only log.
			case ToggleAction.FastGraphics:
				if (SaveDataManager.Instance.PlayerAnalytics.FastGraphicsMode)
				{
					GoogleAnalytics.Instance.LogEvent("Fast Graphics Mode", "Disable Prompt (" + (GameManager.Instance.ActiveGraphicsTier == GraphicsTier.Tier1 ? "tier1" : "tier2+") + ")");
					MessagePopupManager.Instance.ShowMessage("Disable Fast Graphics Mode?", "This may take a few seconds, are you sure you want to continue?", ConfirmFastGraphicsDisable, DenyFastGraphicsDisable, "Yes", "No");
				}
				else
				{
					GoogleAnalytics.Instance.LogEvent("Fast Graphics Mode", "Enable Prompt (" + (GameManager.Instance.ActiveGraphicsTier == GraphicsTier.Tier1 ? "tier1" : "tier2+") + ")");
					MessagePopupManager.Instance.ShowMessage("Enable Fast Graphics Mode?", "This option will reduce the quality of the game to improve performance.\n\nThis may take a few seconds, are you sure you want to continue?", ConfirmFastGraphicsEnable, DenyFastGraphicsEnable, "Yes", "No");
				}
				break;
		}
		
		// For fast graphics, the sprite still shows the old state here until a Yes callback
		// refreshes it.
		UpdateCheckboxState();
	}

	#region Callback Functions

	public void ConfirmFastGraphicsEnable()
	{
		// The flag is saved and the sprite refreshed before the camera mode is refreshed.
		SaveDataManager.Instance.PlayerAnalytics.FastGraphicsMode = true;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
		UpdateCheckboxState();

		CameraManager.Instance.RefreshCameraMode();
		MessagePopupManager.Instance.ShowMessage("Fast Graphics Mode Enabled!", "Fast graphics mode reduces the quality of the game to improve performance. It's reccomended to keep this disabled unless the game is running slow!");
		GoogleAnalytics.Instance.LogEvent("Fast Graphics Mode", "Confirm Enable (" + (GameManager.Instance.ActiveGraphicsTier == GraphicsTier.Tier1 ? "tier1" : "tier2+") + ")");
	}

	public void DenyFastGraphicsEnable()
	{
		GoogleAnalytics.Instance.LogEvent("Fast Graphics Mode", "Deny Enable (" + (GameManager.Instance.ActiveGraphicsTier == GraphicsTier.Tier1 ? "tier1" : "tier2+") + ")");
	}

	public void ConfirmFastGraphicsDisable()
	{
		SaveDataManager.Instance.PlayerAnalytics.FastGraphicsMode = false;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
		UpdateCheckboxState();

		CameraManager.Instance.RefreshCameraMode();
		GoogleAnalytics.Instance.LogEvent("Fast Graphics Mode", "Confirm Disable (" + (GameManager.Instance.ActiveGraphicsTier == GraphicsTier.Tier1 ? "tier1" : "tier2+") + ")");
	}

	public void DenyFastGraphicsDisable()
	{
		GoogleAnalytics.Instance.LogEvent("Fast Graphics Mode", "Deny Disable (" + (GameManager.Instance.ActiveGraphicsTier == GraphicsTier.Tier1 ? "tier1" : "tier2+") + ")");
	}
	
	#endregion

	public void UpdateCheckboxState()
	{
		// This stays unchecked if ButtonAction matches no case.
		bool IsChecked = false;
		switch (ButtonAction)
		{
			case ToggleAction.AimAssist:
				IsChecked = GameManager.Instance.UseAimAssist;
				break;
				
			case ToggleAction.Sound:
				IsChecked = SoundManager.Instance.SoundEnabled;
				break;
				
			case ToggleAction.Music:
				IsChecked = SoundManager.Instance.MusicEnabled;
				break;
				
			case ToggleAction.Notifications:
				IsChecked = GameManager.Instance.IsNotificationsEnabled();
				break;
			
			case ToggleAction.Tutorials:
				IsChecked = SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial;
				break;
			
			case ToggleAction.Debug:
				IsChecked = SaveDataManager.Instance.PlayerAnalytics.DebugMode;
				break;
				
			case ToggleAction.FastGraphics:
				IsChecked = SaveDataManager.Instance.PlayerAnalytics.FastGraphicsMode;
				break;
		}
		
		// A checked state shows the checkmark sprite; otherwise the cross is shown.
		CheckCrossSprite.spriteName = IsChecked ? "checkmark" : "cross";
	}
	
	#endregion
	
	#region Vars
	public UISprite       CheckCrossSprite;
	public ToggleAction   ButtonAction;
	#endregion
}
