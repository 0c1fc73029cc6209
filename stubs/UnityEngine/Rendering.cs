// Stand-in for the engine's rendering side: renderers, meshes, materials, textures, shaders and graphics tier
// hold their values; nothing is drawn.
using System;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
	public enum GraphicsTier { Tier1, Tier2, Tier3 }
}

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Material(Shader shader) { }
	}

	public class Mesh : Object
	{
		Vector3[] Verts = new Vector3[0];

		public Bounds bounds { get; set; }
		public Vector3[] vertices
		{
			get { return (Vector3[])Verts.Clone(); }
			set { Verts = (Vector3[])value.Clone(); RecalculateBounds(); }
		}

		public void RecalculateBounds()
		{
			Bounds B = new Bounds(Verts.Length > 0 ? Verts[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 V in Verts) B.Encapsulate(V);
			bounds = B;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] Mats = new Material[0];

		public Material[] sharedMaterials { get { return (Material[])Mats.Clone(); } set { Mats = (Material[])value.Clone(); } }
		public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
		public Material sharedMaterial
		{
			get { return Mats.Length > 0 ? Mats[0] : null; }
			set
			{
				if (Mats.Length == 0) Mats = new Material[1];
				Mats[0] = value;
			}
		}
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
	}

	public class MeshRenderer : Renderer
	{
	}

	public static class Graphics
	{
		public static GraphicsTier activeTier { get; set; } = GraphicsTier.Tier3;
	}

	public static class QualitySettings
	{
		// The quality level only changes how things are drawn, and nothing is drawn here.
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { }
	}

	public static class StaticBatchingUtility
	{
		// Static batching only speeds up drawing, and nothing is drawn here.
		public static void Combine(GameObject staticBatchRoot) { }
	}
}
