// Stand-in for NGUI's UIWidget: holds colour, alpha and size; anchors resolve the size against a target widget.
using UnityEngine;

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	// Anchors are fractions of the target (0 left/bottom, 1 right/top) plus a pixel offset.
	public void SetAnchor(GameObject go, float left, float bottom, float right, float top)
	{
		Transform Target = go != null ? go.transform : null;
		leftAnchor.Set(Target, left, 0f);
		bottomAnchor.Set(Target, bottom, 0f);
		rightAnchor.Set(Target, right, 0f);
		topAnchor.Set(Target, top, 0f);
	}

	/// <summary>
	/// Only resizes, and only when paired anchors share one target carrying a UIWidget; NGUI also
	/// repositions the widget and follows targets without a UIWidget.
	/// </summary>
	public override void UpdateAnchors()
	{
		UIWidget Horizontal = TargetWidget(leftAnchor, rightAnchor);
		if (Horizontal != null)
		{
			width = Mathf.RoundToInt(rightAnchor.relative * Horizontal.width + rightAnchor.absolute - leftAnchor.relative * Horizontal.width - leftAnchor.absolute);
		}
		UIWidget Vertical = TargetWidget(bottomAnchor, topAnchor);
		if (Vertical != null)
		{
			height = Mathf.RoundToInt(topAnchor.relative * Vertical.height + topAnchor.absolute - bottomAnchor.relative * Vertical.height - bottomAnchor.absolute);
		}
	}

	private static UIWidget TargetWidget(AnchorPoint From, AnchorPoint To)
	{
		if (From.target == null || From.target != To.target)
		{
			return null;
		}
		return From.target.GetComponent<UIWidget>();
	}

	public void ResizeCollider()
	{
		BoxCollider Box = GetComponent<BoxCollider>();
		if (Box != null)
		{
			Box.size = new Vector3(width, height, Box.size.z);
		}
	}
}
