/*
 * Restarts the sibling tweener from its beginning on every enable. When AutoReplay is set, it
 * restarts again each time AutoReplayDelay seconds have passed since the last start.
 */
using UnityEngine;

public class TweenOnEnable : MonoBehaviour
{
	private void Awake()
	{
		SelfTween	 = GetComponent<UITweener>();
	}
	
	private void OnEnable()
	{
		DoPlay();
	}
	
	private void DoPlay()
	{
		SelfTween.ResetToBeginning();
		SelfTween.PlayForward();
		TimeSincePlay = 0;
	}
	
	private void Update()
	{
		if (AutoReplay)
		{
			// With a delay of 0 or less, the tween restarts on every frame.
			TimeSincePlay += Time.deltaTime;
			if (TimeSincePlay >= AutoReplayDelay)
			{
				DoPlay();
			}
		}
	}
	
	private UITweener   SelfTween;
	public  bool        AutoReplay;
	public  float       AutoReplayDelay;
	private float       TimeSincePlay;
}
