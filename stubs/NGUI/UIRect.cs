// Stand-in for NGUI's UIRect: the base of widgets and panels, holding the four anchors.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint()
		{
		}

		public AnchorPoint(float relative)
		{
			this.relative = relative;
		}

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.RoundToInt(absolute);
		}

		public void Set(Transform target, float relative, float absolute)
		{
			this.target = target;
			Set(relative, absolute);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public GameObject cachedGameObject
	{
		get { return gameObject; }
	}

	/// <summary>
	/// Does nothing in this stub, so anchors never move the rect; in NGUI this lays the rect out
	/// from its anchors.
	/// </summary>
	public virtual void UpdateAnchors()
	{
	}

	public void ResetAndUpdateAnchors()
	{
		UpdateAnchors();
	}
}
