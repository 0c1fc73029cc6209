/*
 * On any graphics tier other than Tier1, copies the high-tier material list into this object's
 * Renderer. If there is no Renderer, it puts the first material on the UISprite instead.
 */
using System.Collections.Generic;

using UnityEngine;

public class SwitchMaterialForDeviceTier : MonoBehaviour
{
	public List<Material> HighTierReplacementMaterials = new List<Material>();

	private void Awake()
	{
		if (GameManager.Instance.ActiveGraphicsTier != UnityEngine.Rendering.GraphicsTier.Tier1)
		{
			Renderer SelfRend = GetComponent<Renderer>();

			int NumReplacementMats = HighTierReplacementMaterials.Count;

			// Built as an array because Renderer.materials takes a Material array.
			Material[] MaterialsToUse = new Material[NumReplacementMats];

			for (int i = 0; i < NumReplacementMats; ++i)
			{
				MaterialsToUse[i] = HighTierReplacementMaterials[i];
			}

			if (SelfRend != null)
			{
				SelfRend.materials = MaterialsToUse;
			}
			else
			{
				UISprite SelfSprite = GetComponent<UISprite>();

				if (SelfSprite != null)
				{
					SelfSprite.material = MaterialsToUse[0];
				}
			}
		}
	}
}
