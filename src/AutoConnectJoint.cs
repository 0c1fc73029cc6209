/*
 * On awake, links this object's character joint to its parent's rigidbody.
 */
using UnityEngine;

public class AutoConnectJoint : MonoBehaviour
{
	private void Awake()
	{
		GetComponent<CharacterJoint>().connectedBody = transform.parent.GetComponent<Rigidbody>();
	}
}
