// Stand-in for the app store billing plugin's types (GoogleIAB, GoogleIABAgent, GoogleIABReceipt, IABInventory).
// GoogleIABAgent carries the billing callbacks; only IAB_Manager raises them.
using System;

public static class GoogleIAB
{
	public enum PurchaseType
	{
		Consumable,
		NonConsumable,
		Managed
	}
}

public static class GoogleIABAgent
{
	public static event Action<GoogleIABReceipt> OnPurchaseCompleted;
	public static event Action<string, string> OnPurchaseFailed;
	public static event Action<string> OnPurchaseCancelled;
	public static event Action<string> OnOwnedItemReported;
	public static event Action OnItemDataReady;

	internal static void PurchaseCompleted(GoogleIABReceipt Receipt)
	{
		if (OnPurchaseCompleted != null)
		{
			OnPurchaseCompleted(Receipt);
		}
	}

	internal static void PurchaseFailed(string Sku, string Error)
	{
		if (OnPurchaseFailed != null)
		{
			OnPurchaseFailed(Sku, Error);
		}
	}
}

public class GoogleIABReceipt
{
	public readonly string sku;

	internal GoogleIABReceipt(string Sku)
	{
		sku = Sku;
	}
}

public class IABInventory
{
	// The store sends no product data here, so no price is known.
	public string FormattedPrices = string.Empty;
}
