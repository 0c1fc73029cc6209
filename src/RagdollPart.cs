/*
 * Serializable record that CopyPasteRagdoll keeps for each rigidbody bone. It holds the bone's
 * name and references to its box, sphere and capsule colliders, rigidbody and joint, any of which
 * may be null when the bone lacks one.
 */
using System;
using UnityEngine;


[Serializable]
public class RagdollPart
{
	public RagdollPart(string InName, BoxCollider InCollider, SphereCollider InSphereCollider, CapsuleCollider InCapsuleCollider, Rigidbody InRigidbody, CharacterJoint InJoint)
	{
		this.PartName = InName;
		this.PartCollider = InCollider;
		this.PartSphereCollider = InSphereCollider;
		this.PartCapsuleCollider = InCapsuleCollider;
		this.PartRigidbody = InRigidbody;
		this.PartJoint = InJoint;
	}


	/// <summary>
	/// The lookup key, matched exactly against bone names when rebuilding.
	/// </summary>
	public string PartName;


	public BoxCollider PartCollider;


	public SphereCollider PartSphereCollider;


	public CapsuleCollider PartCapsuleCollider;


	public Rigidbody PartRigidbody;


	public CharacterJoint PartJoint;
}
