// Stand-in for NGUI's TweenColor: tweens the colour of the widget on the same object from 'from' to 'to'.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	private UIWidget mWidget;
	private Color mColor = Color.white;

	public Color value
	{
		get
		{
			UIWidget Widget = GetWidget();
			return Widget != null ? Widget.color : mColor;
		}
		set
		{
			mColor = value;
			UIWidget Widget = GetWidget();
			if (Widget != null)
			{
				Widget.color = value;
			}
		}
	}

	private UIWidget GetWidget()
	{
		if (mWidget == null)
		{
			mWidget = GetComponent<UIWidget>();
		}
		return mWidget;
	}

	protected override void OnUpdate(float factor)
	{
		value = new Color(from.r + (to.r - from.r) * factor, from.g + (to.g - from.g) * factor, from.b + (to.b - from.b) * factor, from.a + (to.a - from.a) * factor);
	}
}
