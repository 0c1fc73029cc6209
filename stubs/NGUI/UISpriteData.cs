// Stand-in for NGUI's UISpriteData: the size and padding of one atlas entry.
public class UISpriteData
{
	public int width;
	public int height;
	public int paddingLeft;
	public int paddingRight;
	public int paddingTop;
	public int paddingBottom;
}
