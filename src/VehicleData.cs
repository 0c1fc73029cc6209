using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One drivable vehicle as set up in VehicleManager's inspector: its scene parts, camera
/// placement, damage effects, shop details and unlock requirements.
/// </summary>
[System.Serializable]
public class VehicleData
{
	public string BikeName = "";
	public string SkinName = "";
	public string FunFact = "";

	public GameObject Container;
	public Rigidbody SelfRigidbody;
	public VehicleHandler CarScript;
	public SirenHandler Siren;
	public Transform ExitTransform;

	public Transform Camera3rdPersonTransform;
	public Transform Camera1stPersonTransform;
	public float CameraDistance = 6f;
	public float CameraHeightAdjustment;

	public GameObject PlayerModelContainer;
	public Renderer PlayerModelRenderer;
	public Renderer VehicleBodyRenderer;
	[System.NonSerialized] public List<Material> VehicleBodyMaterials;

	public ParticleSystem DamageSmoke;
	public ParticleSystem DamageFire;
	public GameObject DamageExplosion;

	public float Strength = 1f;
	public int Price;
	public int RepairCost;
	public bool IsUnlocked;
	public string InAppPurchaseProductId = "";
	public string InAppPurchaseDiscountedId = "";

	public float MilageNeededToUse;
	public int JobsNeededToUse;
	public bool ProNeededToUse;

	[System.NonSerialized] public ParticleSystem.EmissionModule DamageSmokeEmission;
	[System.NonSerialized] public ParticleSystem.MainModule DamageSmokeMain;
	[System.NonSerialized] public ParticleSystem.EmissionModule DamageFireEmission;

	public VehicleManager.SirenTypes ActiveSirenType { get; set; }
}

/// <summary>
/// The light bar of a police vehicle: its lights show only while a siren plays.
/// </summary>
public class SirenHandler : MonoBehaviour
{
	public List<GameObject> SirenLights = new List<GameObject>();

	public void SetSirenState(bool State)
	{
		foreach (GameObject SirenLight in SirenLights)
		{
			SirenLight.SetActive(State);
		}
	}
}
