// Stand-in for the standard assets' Grayscale image effect: nothing is drawn; it logs when it is switched on or off.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class Grayscale : MonoBehaviour
	{
		private void OnEnable()
		{
			Debug.Log("Grayscale: on");
		}

		private void OnDisable()
		{
			Debug.Log("Grayscale: off");
		}
	}
}
