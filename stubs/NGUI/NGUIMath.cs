// Stand-in for NGUI's NGUIMath: world bounds of the widgets under a transform (pivot at the widget centre).
using UnityEngine;

public static class NGUIMath
{
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		UIWidget[] Widgets = trans.GetComponentsInChildren<UIWidget>();
		if (Widgets.Length == 0)
		{
			return new Bounds(trans.position, Vector3.zero);
		}
		Vector3 Min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 Max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		foreach (UIWidget Widget in Widgets)
		{
			for (int i = 0; i < 4; i++)
			{
				// Corners assume a centred pivot, whereas NGUI places them by each widget's own
				// pivot.
				Vector3 Corner = Widget.transform.TransformPoint(new Vector3((i < 2 ? -0.5f : 0.5f) * Widget.width, (i % 2 == 0 ? -0.5f : 0.5f) * Widget.height, 0f));
				Min = new Vector3(Mathf.Min(Min.x, Corner.x), Mathf.Min(Min.y, Corner.y), Mathf.Min(Min.z, Corner.z));
				Max = new Vector3(Mathf.Max(Max.x, Corner.x), Mathf.Max(Max.y, Corner.y), Mathf.Max(Max.z, Corner.z));
			}
		}
		return new Bounds((Min + Max) * 0.5f, Max - Min);
	}
}
