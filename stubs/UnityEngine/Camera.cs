// Stand-in for the engine's Camera, Light and LensFlare: they hold their values; the camera maps between world,
// viewport and screen with a real perspective (or orthographic) projection over the whole screen. Nothing is drawn.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }

		// Half the view's height at one unit of depth (perspective) or in world units (orthographic).
		float HalfHeight(float depth) { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth; }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 L = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float H = HalfHeight(L.z);
			return new Vector3(L.x / (H * aspect) * 0.5f + 0.5f, L.y / H * 0.5f + 0.5f, L.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float H = HalfHeight(position.z);
			Vector3 L = new Vector3((position.x - 0.5f) * 2f * H * aspect, (position.y - 0.5f) * 2f * H, position.z);
			return transform.position + transform.rotation * L;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 V = WorldToViewportPoint(position);
			return new Vector3(V.x * pixelWidth, V.y * pixelHeight, V.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
		public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z); }

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 Origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(Origin, orthographic ? transform.forward : Origin - transform.position);
		}

		// No command buffers are ever added here, so there is nothing to remove.
		public void RemoveAllCommandBuffers() { }
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
		public Color color = Color.white;
	}

	public class LensFlare : Behaviour
	{
		public float brightness = 1f;
		public Color color = Color.white;
	}
}
