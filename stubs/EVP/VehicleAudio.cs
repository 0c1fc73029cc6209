// Stand-in for the EVP package's VehicleAudio (as extended by the game): the audio sources of one vehicle.
using UnityEngine;

namespace EVP
{
	public class VehicleAudio : MonoBehaviour
	{
		public AudioSource StingerSiren;
		public AudioSource WailSiren;
		public AudioSource YelpSiren;
		public AudioSource BurningSound;
		public AudioSource WarningTone;
	}
}
