// Stand-in for the EVP package's VehicleDamage: keeps the dented vertices and their offsets; Repair clears them.
using UnityEngine;

namespace EVP
{
	public class VehicleDamage : MonoBehaviour
	{
		public int[] damagedVertices = new int[0];
		public Vector3[] vertexOffsets = new Vector3[0];

		public void Repair()
		{
			damagedVertices = new int[0];
			vertexOffsets = new Vector3[0];
		}

		public void RestoreDamage(int[] vertices, Vector3[] offsets)
		{
			damagedVertices = vertices;
			vertexOffsets = offsets;
		}
	}
}
