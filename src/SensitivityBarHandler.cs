/*
 * Maps rotation sensitivity from 10 to 30 onto a scroll bar in two halves: 10 to 17 fills the
 * lower half and 17 to 30 fills the upper half. Moving the bar writes the matching sensitivity to
 * GameManager, and finishing a drag saves it to the settings. Controller turn input moves the bar
 * through ForceChangeProgressBar.
 */
using UnityEngine;

public class SensitivityBarHandler : MonoBehaviour
{
	#region Functions

	private void Awake()
	{
		// Only the first handler to wake becomes Instance.
		Instance = (Instance == null) ? this : Instance;

		SelfProgressBar = GetComponent<UIScrollBar>();

		EventDelegate.Add(SelfProgressBar.onChange, new EventDelegate.Callback(OnProgressBarChange));
		SelfProgressBar.onDragFinished += OnProgressBarFinished;
	}

	private void OnEnable()
	{
		UpdateProgressBar();
	}

	private float UpdateProgressBar(float Delta = 0)
	{
		// A controller delta is scaled by 0.25 and the result is clamped. For example, sensitivity
		// 20 gives 0.5 + (3/13) * 0.5, about 0.615.
		float NewSensetivity= Mathf.Clamp(GameManager.Instance.RotationSensitivity + Delta * 0.25f, 10f, 30f);

		float NewValue		= 0;
		if (NewSensetivity <= 17f)
		{
			NewValue		= Mathf.InverseLerp(10f, 17f, NewSensetivity) * 0.5f;
		}
		else
		{
			NewValue		= 0.5f + Mathf.InverseLerp(17f, 30f, NewSensetivity) * 0.5f;
		}

		SelfProgressBar.Set(NewValue);
		SelfProgressBar.ForceUpdate();

		return NewValue;
	}

	private void OnProgressBarChange()
	{
		float BarValue = UIProgressBar.current.value;
		float NewSensetivity	= 0;

		if (BarValue <= 0.5f)
		{
			// This inverts the mapping above: a bar value of 0.25 gives Lerp(10, 17, 0.5) = 13.5.
			NewSensetivity		= Mathf.Lerp(10f, 17f, BarValue * 2f);
		}
		else
		{
			NewSensetivity		= Mathf.Lerp(17f, 30f, (BarValue - 0.5f) * 2);
		}

		GameManager.Instance.RotationSensitivity = NewSensetivity;
	}

	public void ForceChangeProgressBar(float Delta)
	{
		UpdateProgressBar(Delta);
	}

	public void OnProgressBarFinished()
	{
		SaveDataManager.Instance.PlayerSettings.RotationSensitivity = GameManager.Instance.RotationSensitivity;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Settings);
	}
	#endregion
	
	#region Vars
	public static SensitivityBarHandler Instance	 = null;
	private UIScrollBar SelfProgressBar;
	#endregion
}
