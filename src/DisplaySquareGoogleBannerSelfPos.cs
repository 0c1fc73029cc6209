/*
 * Sizes a widget as a density-scaled 300 by 250 box at its stored anchor offsets. Two frames later
 * it converts the widget's top-left corner into density-independent screen units and asks AdMob to
 * load a medium-rectangle banner there. Awake caches the inputs once, and OnEnable repeats the
 * layout and loading on every enable.
 */
using UnityEngine;
using System.Collections;

public class DisplaySquareGoogleBannerSelfPos : MonoBehaviour
{	
	private UIWidget SelfWidget;
	
	private float ScrHeight;
	private float ScrDPI;
	
	private Vector2 StoredAlignmentAnchors = Vector2.zero;
	
	void Awake()
	{
		SelfWidget = this.GetComponent<UIWidget>();
		
		ScrHeight = Screen.height;
		ScrDPI = JarLoader.GetDensity();
	
		StoredAlignmentAnchors = new Vector2(SelfWidget.leftAnchor.absolute, SelfWidget.topAnchor.absolute);
	}
	
	void OnEnable()
	{
		if(ScrDPI <= 0.0f)
		{
                    GoogleAnalytics.Instance.LogError("DPI checks failed! Falling back to default!", false);
			ScrDPI = 160;
		}

		UIRoot SelfUIRoot = GameManager.Instance.NGUIUIRoot;
		
		SelfWidget.UpdateAnchors();
			SelfWidget.leftAnchor.absolute = Mathf.RoundToInt(StoredAlignmentAnchors.x);
			SelfWidget.topAnchor.absolute = Mathf.RoundToInt(StoredAlignmentAnchors.y);
		SelfWidget.UpdateAnchors();
		
		// Scale is density over 160, so a density of 320 gives 2 and, with pixelSizeAdjustment 1,
		// a box of 600 by 500.
		SelfWidget.width = Mathf.RoundToInt(300 *  SelfUIRoot.pixelSizeAdjustment * (ScrDPI/160.0f));
		SelfWidget.height = Mathf.RoundToInt(250 * SelfUIRoot.pixelSizeAdjustment * (ScrDPI/160.0f));
		
		StartCoroutine(CalculateAdPosition());
	}
	
	IEnumerator CalculateAdPosition()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		Camera SelfUICamera = GameManager.Instance.NGUIUICamera;
		
		Bounds SelfBounds = NGUIMath.CalculateAbsoluteWidgetBounds(SelfWidget.transform);
		
		Vector3 TopLeftScreenPoint = SelfUICamera.WorldToScreenPoint(new Vector3(SelfBounds.min.x, SelfBounds.max.y, 0.0f));
		
		Vector3 BottomLeftScreenPoint = SelfUICamera.WorldToScreenPoint(SelfBounds.min);
		
		int XPos = Mathf.RoundToInt(TopLeftScreenPoint.x / (ScrDPI/160.0f));
		// Y flips to a top origin: with height 1920, the top edge at 1500 and scale 2, this gives
		// (1920-1500)/2 = 210.
		int YPos = Mathf.RoundToInt((ScrHeight - TopLeftScreenPoint.y)  / (ScrDPI/160.0f));
		
		AdMob_Manager.Instance.LoadBanner(GoogleMobileAds.Api.AdSize.MediumRectangle, XPos, YPos, true);
	}
}
