/*
 * Holds references to a vehicle's horn, collider, AI script, wheels, rigidbody and hazard light
 * states.
 */
using System.Collections.Generic;
using UnityEngine;


public class VehicleRefData : MonoBehaviour
{
	public AudioSource HornAudio;

	public GameObject ColliderObj;

	public AICarHandler CarHandlerScript;

	public List<Transform> Wheels = new List<Transform>();

	public Rigidbody Rigidbody;

	public Transform HazardLightsOff;
	public Transform HazardLightsOn;
}
