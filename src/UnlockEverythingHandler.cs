/*
 * Runs the countdown for a limited-time unlock-everything offer and fills in its timer and price
 * labels. Awake loads the remaining seconds from PlayerPrefs, Update counts them down, and
 * OnApplicationQuit saves them back. Prices are filled on enable and again whenever GoogleIABAgent
 * raises OnItemDataReady. The first instance becomes selfRef, which other UI reads for the timer.
 */
using UnityEngine;

public class UnlockEverythingHandler : MonoBehaviour 
{

	public static UnlockEverythingHandler selfRef;
	public UILabel timeRemainingLabel;
	public UILabel timeRemainingLabelMoreMoney;
	public UILabel priceLabelTouch;
	public UILabel priceLabelController;

	public float remainingTime { get; set; }

	void Awake()
	{
		selfRef = (selfRef == null) ? this : selfRef;
		remainingTime = PlayerPrefs.GetFloat( "discountTimer", 3599.0f );
	}
	void OnEnable()
	{
        UpdatePrices();
        // Subscribing here and unsubscribing in OnDisable means a disabled handler does not
        // receive the item-data event.
        GoogleIABAgent.OnItemDataReady += UpdatePrices;
	}
	void OnDisable()
	{
        GoogleIABAgent.OnItemDataReady -= UpdatePrices;
	}
	void OnApplicationQuit()
	{
		PlayerPrefs.SetFloat("discountTimer", remainingTime);
	}

    public void UpdatePrices()
    {
        // With billing ready, each label shows the high price struck through followed by the
        // active price in bold. Without billing, the text depends only on whether the device
        // reports any internet reachability.
        if(IAB_Manager.Instance != null && IAB_Manager.Instance.IsBillingReady())
        {
            IABInventory itemDatHighPriceActual = IAB_Manager.Instance.GetItemByProductID("allvehicles_highprice");
            IABInventory itemDataActual         = IAB_Manager.Instance.GetItemByProductID("allvehicles_activeprice");

            priceLabelTouch.text      = "[s]" + itemDatHighPriceActual.FormattedPrices + "[/s] [b]" + itemDataActual.FormattedPrices + "[/b]";
            priceLabelController.text = "[s]" + itemDatHighPriceActual.FormattedPrices + "[/s] [b]" + itemDataActual.FormattedPrices + "[/b]";
        }
        else if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            priceLabelTouch.text      = "No Internet Connection!\nConnect to view this exclusive offer!";
            priceLabelController.text = "No Internet Connection!\nConnect to view this exclusive offer!";
        }
        else
        {
            priceLabelTouch.text      = "Tap here for more information!";
            priceLabelController.text = "Tap here for more information!";
        }
    }

	void Update() 
	{
		if(remainingTime > 0.0f)
		{
			// Unscaled time keeps the countdown running even when the game's time scale is set to
			// 0.
			remainingTime -= Time.unscaledDeltaTime;
			// Only the label of the matching topmost screen is rewritten, so a hidden label keeps
			// its last text.
			if(ScreenManager.Instance.IsScreenTopmost(ScreenManager.ScreenType.UnlockEverything))
			{
				timeRemainingLabel.text = "[sup]Limited time offer ends in:[/sup]\n" + 
					"[FFFF00]" + FormatTime(remainingTime) + "[-]";
			}
			else if(ScreenManager.Instance.IsScreenTopmost(ScreenManager.ScreenType.MoreCoins))
			{
				timeRemainingLabelMoreMoney.text = "[sup][b]Offer expires in:[/b][/sup]\n" + 
					FormatTime(remainingTime);
			}
		}
		else
		{
			// Restarting at 3599 seconds makes the offer show 59m 59s again rather than expire.
			remainingTime = 3599.0f;
		}
	}

	/// <summary>
	/// Processes the purchase of the unlock-everything offer.
	/// </summary>
	public void DoPurchase()
	{
		IAB_Manager.Instance.PurchaseItem("allvehicles_activeprice", GoogleIAB.PurchaseType.Managed);
	}

	public static string FormatTime(float inTime)
	{
		// Example: 3725.4 gives TotalSeconds 3725, Hours 1, Minutes 62 % 60 = 2 and Seconds 5, so
		// the result is 01h 02m 05s. Below one hour the hours part is dropped, as in 59m 59s.
		int TotalSeconds = Mathf.FloorToInt(inTime);
		int Hours     = Mathf.FloorToInt(TotalSeconds / 3600.0f);
		int Minutes   = (Mathf.FloorToInt(TotalSeconds / 60.0f) % 60);
		int Seconds   = TotalSeconds % 60;
		
		string HourZero     = Hours.ToString();
		string MinuteZero   = Minutes.ToString();
		string SecondZero   = Seconds.ToString();
		while (HourZero.Length   < 2) { HourZero   = "0" + HourZero; }
		while (MinuteZero.Length < 2) { MinuteZero = "0" + MinuteZero; }
		while (SecondZero.Length < 2) { SecondZero = "0" + SecondZero; }
		return (Hours > 0 ? HourZero + "h " : string.Empty) + MinuteZero + "m " + SecondZero + "s";
	}

}
