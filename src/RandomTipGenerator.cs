/*
 * Each time the object is enabled, picks a random tip and shows its message, with literal
 * backslash-n sequences turned into line breaks. It then sets the sprite's aspect ratio from the
 * atlas sprite's padded size before re-anchoring it.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Tip
{
	public string TipMessage;
	public string TipSprite;
}

public class RandomTipGenerator : MonoBehaviour
{
	#region Functions
	private void OnEnable()
	{
		// TipList needs at least one entry here.
		Tip RandomTip	= TipList[Random.Range(0, TipList.Count)];

		TipLabel.text	= RandomTip.TipMessage.Replace("\\n", "\n");
		TipSprite.spriteName = RandomTip.TipSprite;
		
		UISpriteData SpriteData	= TipSprite.GetAtlasSprite();
		TipSprite.aspectRatio = (float) (SpriteData.width + SpriteData.paddingLeft + SpriteData.paddingRight) / (SpriteData.height + SpriteData.paddingTop + SpriteData.paddingBottom);
		
		TipSprite.ResetAndUpdateAnchors();
	}
	
	#endregion
	
	#region Vars
	
	public UILabel	 TipLabel;
	public UISprite	 TipSprite;
	public List<Tip> TipList = new List<Tip>();
	
	#endregion
}
