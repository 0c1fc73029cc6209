// Stand-in for NGUI's UISprite: a widget that keeps its sprite name, material and aspect ratio. There is no atlas.
using UnityEngine;

public class UISprite : UIWidget
{
	public string spriteName = "";
	public Material material;
	public float aspectRatio = 1f;

	// No atlas here: the sprite's entry is taken to be the widget's own size, without padding.
	public UISpriteData GetAtlasSprite()
	{
		UISpriteData Data = new UISpriteData();
		Data.width = width;
		Data.height = height;
		return Data;
	}
}
