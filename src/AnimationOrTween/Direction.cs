/*
 * Playback direction values: reverse is negative, forward positive, toggle zero.
 */
namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,

		Toggle = 0,

		Forward = 1,
	}
}
