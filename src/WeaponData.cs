/*
 * Holds each weapon's inspector settings for shop, ammo, attack, view model and sounds, plus run
 * time state kept in auto-properties, which Unity does not serialize. WeaponGunSettings groups the
 * optional gun parts. WeaponBarrelSpinHandler turns a barrel for as long as SetSpin(true) holds.
 * GunMuzzleFlash shows its flash for FlashTime seconds after each Shoot.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class WeaponData
{
	//Shop
	public string Name = "";//The name shown in the shop and on the HUD
	public int Price;//The money needed to buy it (0 or less makes it free)
	public string IconSprite = "";//The sprite of the shop icon and HUD icon
	public string AttackButtonSprite = "";//The sprite of the attack buttons while equipped
	public int RefId { get; set; }//The index into the saved weapon data
	public bool IsOwned { get; set; }
	public bool IsEquipped { get; set; }

	//Ammo
	public int TotalAmmoCount;//Shots per magazine (0 or less is unlimited)
	public int ReloadsAvailablePerPurchase;//Reloads each purchase gives (0 or less is unlimited)
	/// <summary>
	/// These auto-properties are not serialized, so they start at 0 or false on every new instance
	/// and are only ever filled at run time.
	/// </summary>
	public int RemainingAmmoCount { get; set; }
	public int RemainingReloadsAvailable { get; set; }
	public bool IsReloading { get; set; }

	//Attack
	public float AttackCooldown;//Seconds between shots
	public float AttackRange;//How far a shot reaches
	public int Damage;//The damage of one shot
	public float ThrowVelocity;//The speed a thrown impact copy leaves with
	public float ImpactTimeOffset;//Seconds between the trigger and the impact
	public string ImpactDecal = "";//The decal left where a shot lands ("" for none)
	public Transform ImpactDuplicateTransform;//Where the impact copy spawns when a shot hits nothing
	public GameObject ImpactDuplicateTemplate;//The object copied when a shot hits nothing
	/// <summary>
	/// Created here so every weapon has a settings object, even one built in code.
	/// </summary>
	public WeaponGunSettings WeaponGunSettings = new WeaponGunSettings();

	//View model
	public GameObject ViewModel;//The first person model of the weapon
	public Vector3 ViewModelDefaultPosition { get; set; }
	public Animation WeaponAnimation;//The animation component of the view model
	public AnimationClip EquipAnimationClip;
	public AnimationClip UnequipAnimationClip;
	public AnimationClip IdleAnimationClip;
	public AnimationClip AttackAnimationClip;
	public AnimationClip ReloadAnimationClip;

	//Sounds
	public List<AudioClip> WarmUpAudioClips = new List<AudioClip>();
	public List<AudioClip> CoolDownAudioClips = new List<AudioClip>();
	public List<AudioClip> AttackAudioClips = new List<AudioClip>();
	public List<AudioClip> ReloadAudioClips = new List<AudioClip>();
	public List<AudioClip> ImpactAudioClip = new List<AudioClip>();
}

[System.Serializable]
public class WeaponGunSettings
{
	public WeaponBarrelSpinHandler WeaponBarrelSpinHandler;//The spinning barrel of the view model (none for most weapons)
	public float WeaponWarmupTime;//Seconds the attack must be held before the first shot
	public GunMuzzleFlash GunMuzzleFlash;//The flash shown on every shot (none for melee weapons)
	public bool DoBulletsFragmentation;//Fires a spread of pellets instead of one bullet
}

public class WeaponBarrelSpinHandler : MonoBehaviour
{
	public Vector3 SpinAxis = Vector3.forward;//The local axis the barrel turns around
	public float SpinSpeed = 1080.0f;//Degrees per second
	private bool IsSpinning = false;

	public void SetSpin(bool WantSpin)
	{
		IsSpinning = WantSpin;
	}

	void Update()
	{
		if (IsSpinning)
		{
			// 1080 degrees a second is three turns a second; Rotate defaults to local space, so
			// SpinAxis is taken in the barrel's own axes.
			transform.Rotate(SpinAxis * SpinSpeed * Time.deltaTime);
		}
	}
}

public class GunMuzzleFlash : MonoBehaviour
{
	public GameObject Flash;//The flash object shown for a moment on every shot
	public float FlashTime = 0.05f;//Seconds the flash stays visible
	private float RemainingFlashTime = 0.0f;

	public void Shoot()
	{
		Flash.SetActive(true);
		// A shot within FlashTime of the last one restarts the timer, so the flash stays on
		// through rapid fire.
		RemainingFlashTime = FlashTime;
	}

	void Update()
	{
		if (RemainingFlashTime > 0.0f)
		{
			RemainingFlashTime -= Time.deltaTime;
			// The flash hides on the frame the timer reaches zero, so it lasts at least FlashTime,
			// rounded up to whole frames.
			if (RemainingFlashTime <= 0.0f)
			{
				Flash.SetActive(false);
			}
		}
	}
}
