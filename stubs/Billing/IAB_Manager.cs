// Stand-in for the app store billing manager (IAB_Manager). It answers unpaid: every purchase ends in the
// failed callback and nothing is ever reported owned. Items carry no price. Only a test's own call to
// CompletePurchaseForTest marks a purchase paid, to reach the purchase-completed path.
using UnityEngine;

public class IAB_Manager : MonoBehaviour
{
	public const string UnpaidError = "Billing is unavailable here: the purchase was not paid.";

	public static IAB_Manager Instance;

	// Whether the billing service answers; a test may turn it off to reach the callers' offline paths.
	public bool BillingAvailable = true;

	private void Awake()
	{
		Instance = Instance == null ? this : Instance;
	}

	public bool IsBillingReady()
	{
		return BillingAvailable;
	}

	public IABInventory GetItem(string Sku)
	{
		return BillingAvailable ? new IABInventory() : null;
	}

	public IABInventory GetItemByProductID(string ProductId)
	{
		return GetItem(ProductId);
	}

	public void PurchaseItem(string Sku, GoogleIAB.PurchaseType Type)
	{
		Debug.Log("Billing: purchase " + Sku + " (" + Type + ") not paid");
		GoogleIABAgent.PurchaseFailed(Sku, UnpaidError);
	}

	public void ConsumeItem(string Sku)
	{
		Debug.Log("Billing: consume " + Sku + " (not owned)");
	}

	// Test-only (visible to the tests alone): marks a purchase of Sku paid and raises the purchase-completed callback.
	internal static void CompletePurchaseForTest(string Sku)
	{
		Debug.Log("Billing: purchase " + Sku + " marked paid by a test");
		GoogleIABAgent.PurchaseCompleted(new GoogleIABReceipt(Sku));
	}
}
