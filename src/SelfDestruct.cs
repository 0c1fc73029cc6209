/*
 * Destroys its GameObject once the summed frame time reaches LiveTime, which is half a second by
 * default.
 */
using UnityEngine;

public class SelfDestruct : MonoBehaviour
{
	#region Functions
	private void Update()
	{
		CurrentLiveTime += Time.deltaTime;
		if (CurrentLiveTime >= LiveTime)
		{
			DestroyWrapper.DestroyObj(this.gameObject);
		}
	}
	#endregion
	
	#region Vars
	public float LiveTime			= 0.5f;
	private float CurrentLiveTime	= 0;
	#endregion
}
