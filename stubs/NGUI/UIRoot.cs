// Stand-in for NGUI's UIRoot: the top of the UI, with its pixel size adjustment (1 = one UI unit per screen pixel).
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public float pixelSizeAdjustment = 1f;
}
