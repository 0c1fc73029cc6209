/*
 * Shows a ticking camera-style timestamp. OnEnable reads the local date and time once, then Update
 * advances its own second counter from unscaled frame time and appends hundredths of the current
 * second. Even frames do the arithmetic and rebuild the string, and odd frames push it to the
 * label, so the label lags one frame.
 */
using UnityEngine;

public class CCTVCamTimeLabelUpdate : MonoBehaviour {

	private UILabel SelfLabel;

	private string CachedStringStart;
	private string CachedFullString;

	private int CachedHour;
	private string CachedHourString;
	private int CachedMinute;
	private string CachedMinuteString;
	private int CachedSecond;
	private string CachedSecondString;

	private int UnixTime;
	private float SecondsSinceUnixUpdate;
	private string FullString;

	private void Awake () {
		this.SelfLabel = this.GetComponent <UILabel> ();
	}

	void OnEnable () {
		// Whole seconds since the game's epoch; Update advances this counter and derives hour,
		// minute and second from it.
		this.UnixTime = (int) (System.DateTime.Now - GameManager.Instance.EpochStart).TotalSeconds;
		
		System.DateTime Now = System.DateTime.Now;

		this.CachedHour = Now.Hour;
		this.CachedHourString = CachedHour.ToString ("00");
		this.CachedMinute = Now.Minute;
		this.CachedMinuteString = CachedMinute.ToString ("00");
		this.CachedSecond = Now.Second;
		this.CachedSecondString = CachedSecond.ToString ("00");
		
		// The date part is fixed at enable time and is not advanced past midnight.
		this.CachedStringStart = Now.Day.ToString ("00") + "/" + Now.Month.ToString ("00") + "/" + Now.Year.ToString ("0000") + " ";

		this.CachedFullString = this.CachedStringStart + this.CachedHourString + ":" + this.CachedMinuteString + ":" + this.CachedSecondString + ":";
		this.FullString = this.CachedFullString + Mathf.FloorToInt (SecondsSinceUnixUpdate * 100f).ToString ("00") + "\n" + "[FFFF00]CCTV CAM 04[-]";
	}
	
	void Update () {
		this.SecondsSinceUnixUpdate += Time.unscaledDeltaTime;

		if (Time.frameCount % 2 == 0) {
			// Consumes every whole second that has built up, so a long frame catches up several
			// seconds; 2.3 accumulated seconds advances the clock by 2 and leaves 0.3, shown as
			// 30.
			while (SecondsSinceUnixUpdate >= 1) {
				SecondsSinceUnixUpdate--;
				UnixTime++;

				int NewHour = (UnixTime / 3600) % 24;
				if (CachedHour != NewHour) {
					CachedHour = NewHour;
					CachedHourString = CachedHour.ToString ("00");
				}

				int NewMinute = (UnixTime / 60) % 60;
				if (CachedMinute != NewMinute) {
					CachedMinute = NewMinute;
					CachedMinuteString = CachedMinute.ToString ("00");
				}

				int NewSecond = UnixTime % 60;
				if (CachedSecond != NewSecond) {
					CachedSecond = NewSecond;
					CachedSecondString = CachedSecond.ToString ("00");
				}

				CachedFullString = CachedStringStart + CachedHourString + ":" + CachedMinuteString + ":" + CachedSecondString + ":";
			}

			this.FullString = this.CachedFullString + Mathf.FloorToInt ((SecondsSinceUnixUpdate * 100f)).ToString ("00") + "\n" + "[FFFF00]CCTV CAM 04[-]";
		} else {
			this.SelfLabel.text = this.FullString;
		}
	}
}
