// Stand-in for the cross-promotion ad package (IAS_Manager, IAS_Handler, AdData): it has no adverts to show,
// so it logs what it is asked.
using System;
using UnityEngine;

public static class IAS_Manager
{
	public static void RefreshBanners(int FirstSlot = -1, int LastSlot = -1, bool ForceRefresh = false)
	{
		Debug.Log("Cross-promotion: refresh banners (slots " + FirstSlot + ".." + LastSlot + ", force " + ForceRefresh + ")");
	}
}

public class IAS_Handler : MonoBehaviour
{
	public void OnControllerSelect()
	{
		Debug.Log("Cross-promotion: advert on " + name + " selected");
	}
}

[Serializable]
public class AdData
{
}
