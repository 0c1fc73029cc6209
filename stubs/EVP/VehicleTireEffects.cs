// Stand-in for the EVP package's VehicleTireEffects: holds how hard the tires skid (0 = not at all); nothing is simulated.
using UnityEngine;

namespace EVP
{
	public class VehicleTireEffects : MonoBehaviour
	{
		public float skidAmount;

		public bool IsTiresSkidding(float threshold)
		{
			return skidAmount > threshold;
		}
	}
}
