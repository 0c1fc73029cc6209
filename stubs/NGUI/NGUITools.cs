// Stand-in for NGUI's NGUITools: SetActive on a GameObject that may be null.
using UnityEngine;

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null)
		{
			go.SetActive(state);
		}
	}
}
