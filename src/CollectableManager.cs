/*
 * Owns every pickup: it hides bonus gems that the save already marks as collected, rewards new
 * gems, and each frame spins visible pickups with one shared rotation while culling them by camera
 * distance a batch at a time. Both lists are filled in the editor by AutoPopulate. Gem i in
 * BonusObjects is tied to save flag HasCollectedBonus[i], so the list order decides which flag
 * each gem uses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class CollectableManager : MonoBehaviour
{
	private void Awake()
	{
		// The first instance to wake stays the singleton; later ones don't replace it.
		CollectableManager.Instance = ((!(CollectableManager.Instance == null)) ? CollectableManager.Instance : this);
		// The count is cached once, so handlers added to SpinningObjects after Awake are never
		// spun or culled.
		this.SpinningObjCachedCount = this.SpinningObjects.Count;
	}


	private void Start()
	{
		// Expects the saved flag list to be at least as long as BonusObjects, matched by index.
		List<bool> HasCollectedBonus = SaveDataManager.Instance.PlayerAnalytics.HasCollectedBonus;
		for (int i = 0; i < this.BonusObjects.Count; i++)
		{
			this.BonusObjects[i].SetActive(!HasCollectedBonus[i]);
			this.BonusObjects[i].GetComponent<CollectableHandler>().AllowedActive = !HasCollectedBonus[i];
		}
	}


	/// <summary>
	/// Clears and refills both lists in child hierarchy order; reordering children changes which
	/// save flag each gem maps to.
	/// </summary>
	[ContextMenu("Auto populate collectable handlers")]
	public void AutoPopulate()
	{
		CollectableHandler[] Handlers = base.GetComponentsInChildren<CollectableHandler>();
		this.SpinningObjects.Clear();
		this.BonusObjects.Clear();
		for (int i = 0; i < Handlers.Length; i++)
		{
			this.SpinningObjects.Add(Handlers[i]);
			if (Handlers[i].CollectableName == "Bonus")
			{
				this.BonusObjects.Add(Handlers[i].gameObject);
			}
		}
	}


	/// <summary>
	/// Finds the gem by reference; an object not in BonusObjects changes nothing.
	/// </summary>
	public void MarkBonusCollected(GameObject CollectedBonus)
	{
		for (int i = 0; i < this.BonusObjects.Count; i++)
		{
			if (CollectedBonus == this.BonusObjects[i])
			{
				this.BonusObjects[i].SetActive(false);
				this.BonusObjects[i].GetComponent<CollectableHandler>().AllowedActive = false;
				// The save flag ensures each gem pays out once; the save is written at once.
				if (!SaveDataManager.Instance.PlayerAnalytics.HasCollectedBonus[i])
				{
					SaveDataManager.Instance.PlayerAnalytics.HasCollectedBonus[i] = true;
					SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
					// Counts every true flag, including the one just set.
					int CollectedCount = 0;
					for (int k = 0; k < SaveDataManager.Instance.PlayerAnalytics.HasCollectedBonus.Count; k++)
					{
						CollectedCount += ((!SaveDataManager.Instance.PlayerAnalytics.HasCollectedBonus[k]) ? 0 : 1);
					}
					// With 10 gems and 9 already found, this one makes the count 10, which pays
					// 50000; at a count of 3 it pays 500 and shows "3/10".
					if (CollectedCount >= SaveDataManager.Instance.PlayerAnalytics.HasCollectedBonus.Count)
					{
						PlayerManager.Instance.AdjustPlayerCash(50000);
						IngameMessageManager.Instance.ShowMessage(string.Concat(new object[]
						{
							"All stolen gems recovered!!\nYou've found all ",
							SaveDataManager.Instance.PlayerAnalytics.HasCollectedBonus.Count,
							" stolen gems! You've been rewarded with 50,000 money!"
						}), 5f, 1f, false);
					}
					else
					{
						PlayerManager.Instance.AdjustPlayerCash(500);
						IngameMessageManager.Instance.ShowMessage(string.Concat(new object[]
						{
							"Stolen gem recovered!\n500 money rewarded!\n[c](",
							CollectedCount,
							"/",
							SaveDataManager.Instance.PlayerAnalytics.HasCollectedBonus.Count,
							" gems found!)[/c]"
						}), 5f, 1f, false);
					}
					GoogleAnalytics.Instance.LogEvent("Collectable Collected", "Bonus", "Gem ID: " + i, 0);
					GoogleAnalytics.Instance.LogEvent("Collectable Collected", "Bonus (count)", "Total collected: " + CollectedCount, 0);
				}
				else
				{
					IngameMessageManager.Instance.ShowMessage("Gem already recovered?!", 5f, 1f, false);
				}
				return;
			}
		}
	}


	private void Update()
	{
		Vector3 CameraPosition = CameraManager.Instance.MainCamera.transform.position;
		// Unscaled time keeps pickups spinning while the time scale is zero. The rotation eases
		// toward the target angle by a factor of deltaTime * 5 each frame.
		this.CurAngle += Time.unscaledDeltaTime * this.Speed;
		Quaternion SpinRotation = Quaternion.Lerp(this.LastRotation, Quaternion.Euler(new Vector3(0f, this.CurAngle, 0f)), Time.unscaledDeltaTime * 5f);
		this.LastRotation = SpinRotation;
		// UpdateProgress selects a window of ObjectsToUpdatePerFrame handlers. With 45 handlers
		// and 20 per frame, the windows are 0-19, 20-39 and 40-59; at progress 3, 60 >= 45 resets
		// it, so each handler gets a distance check every third frame.
		if (this.UpdateProgress * this.ObjectsToUpdatePerFrame >= this.SpinningObjCachedCount)
		{
			this.UpdateProgress = 0;
		}
		for (int i = 0; i < this.SpinningObjCachedCount; i++)
		{
			CollectableHandler Collectable = this.SpinningObjects[i];
			// Gems that are no longer allowed are skipped entirely and are never re-shown by
			// distance.
			if (Collectable.AllowedActive)
			{
				if (i >= this.UpdateProgress * this.ObjectsToUpdatePerFrame && i < this.UpdateProgress * this.ObjectsToUpdatePerFrame + this.ObjectsToUpdatePerFrame)
				{
					float SqrDistance = (CameraPosition - Collectable.transform.position).sqrMagnitude;
					// 40000 is 200 squared, so pickups within 200 units of the camera are shown.
					if (SqrDistance <= 40000f)
					{
						if (!Collectable.IsActiveNearCamera)
						{
							Collectable.gameObject.SetActive(true);
							Collectable.IsActiveNearCamera = true;
						}
					}
					else if (Collectable.IsActiveNearCamera)
					{
						Collectable.gameObject.SetActive(false);
						Collectable.IsActiveNearCamera = false;
					}
				}
				// Rotation is applied every frame to every shown pickup, not just to the current
				// batch.
				if (Collectable.IsActiveNearCamera)
				{
					Collectable.UpdateRotation(SpinRotation);
				}
			}
		}
		this.UpdateProgress++;
	}


	public static CollectableManager Instance;


	public List<CollectableHandler> SpinningObjects = new List<CollectableHandler>();


	public List<GameObject> BonusObjects = new List<GameObject>();


	/// <summary>
	/// Degrees per second about the Y axis.
	/// </summary>
	public float Speed = 25f;


	/// <summary>
	/// Must be positive: at 0 every window is empty and no culling happens.
	/// </summary>
	public int ObjectsToUpdatePerFrame = 20;


	private float CurAngle;


	/// <summary>
	/// The eased rotation is carried from frame to frame for the Lerp.
	/// </summary>
	private Quaternion LastRotation = Quaternion.identity;


	private int SpinningObjCachedCount;


	/// <summary>
	/// Index of the current culling batch, advanced once per frame.
	/// </summary>
	private int UpdateProgress;
}
