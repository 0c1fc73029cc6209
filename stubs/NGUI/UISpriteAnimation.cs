// Stand-in for NGUI's UISpriteAnimation: keeps the sprite name prefix and whether it is playing (no atlas frames here).
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	public string namePrefix = "";

	public bool isPlaying { get; private set; }

	public void Play()
	{
		isPlaying = true;
	}

	public void Pause()
	{
		isPlaying = false;
	}
}
