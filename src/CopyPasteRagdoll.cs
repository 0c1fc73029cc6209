/*
 * Editor tool that copies a ragdoll setup by bone name. StoreRagdoll records, for each rigidbody
 * under this object, references to its colliders, body and joint. RebuildRagdoll then walks every
 * transform under this object, matches names to stored parts, adds any missing components and
 * copies their settings over. The stored entries are component references, so the source
 * components must still exist when rebuilding.
 */
using System.Collections.Generic;
using UnityEngine;


public class CopyPasteRagdoll : MonoBehaviour
{
	[ContextMenu("Store Ragdoll")]
	public void StoreRagdoll()
	{
		// Only bones with a Rigidbody are stored. The list is appended without clearing, so
		// storing twice duplicates entries, and lookup then uses the first one.
		Rigidbody[] Bodies = base.GetComponentsInChildren<Rigidbody>();
		for (int i = 0; i < Bodies.Length; i++)
		{
			this.RagdollStorage.Add(new RagdollPart(Bodies[i].name, Bodies[i].GetComponent<BoxCollider>(), Bodies[i].GetComponent<SphereCollider>(), Bodies[i].GetComponent<CapsuleCollider>(), Bodies[i], Bodies[i].GetComponent<CharacterJoint>()));
		}
	}


	/// <summary>
	/// Exact name match, first hit wins, so bones with the same name all get the first stored part.
	/// </summary>
	private bool TryGetPartByName(string Name, out RagdollPart Part)
	{
		Part = null;
		for (int i = 0; i < this.RagdollStorage.Count; i++)
		{
			if (this.RagdollStorage[i].PartName == Name)
			{
				Part = this.RagdollStorage[i];
				return true;
			}
		}
		return false;
	}


	[ContextMenu("Rebuild Ragdoll")]
	public void RebuildRagdoll()
	{
		// Includes this transform itself, in depth-first hierarchy order; inactive children are
		// not returned.
		Transform[] Bones = base.GetComponentsInChildren<Transform>();
		Rigidbody LastBody = null;
		for (int i = 0; i < Bones.Length; i++)
		{
			RagdollPart StoredPart;
			if (this.TryGetPartByName(Bones[i].name, out StoredPart))
			{
				BoxCollider BoneBox = Bones[i].gameObject.GetComponent<BoxCollider>();
				SphereCollider BoneSphere = Bones[i].gameObject.GetComponent<SphereCollider>();
				CapsuleCollider BoneCapsule = Bones[i].gameObject.GetComponent<CapsuleCollider>();
				Rigidbody BoneBody = Bones[i].gameObject.GetComponent<Rigidbody>();
				CharacterJoint BoneJoint = Bones[i].gameObject.GetComponent<CharacterJoint>();
				// A component is added only when the stored part had that type.
				if (BoneBox == null && StoredPart.PartCollider != null)
				{
					BoneBox = Bones[i].gameObject.AddComponent<BoxCollider>();
				}
				if (BoneSphere == null && StoredPart.PartSphereCollider != null)
				{
					BoneSphere = Bones[i].gameObject.AddComponent<SphereCollider>();
				}
				if (BoneCapsule == null && StoredPart.PartCapsuleCollider != null)
				{
					BoneCapsule = Bones[i].gameObject.AddComponent<CapsuleCollider>();
				}
				if (BoneBody == null && StoredPart.PartRigidbody != null)
				{
					BoneBody = Bones[i].gameObject.AddComponent<Rigidbody>();
				}
				if (BoneJoint == null && StoredPart.PartJoint != null)
				{
					BoneJoint = Bones[i].gameObject.AddComponent<CharacterJoint>();
				}
				// Each part is copied only where the stored part recorded it; a component the bone
				// already had without stored data is left as it is.
				if (BoneBox != null && StoredPart.PartCollider != null)
				{
					BoneBox.isTrigger = StoredPart.PartCollider.isTrigger;
					// The physic material is cleared rather than copied.
					BoneBox.material = null;
					BoneBox.center = StoredPart.PartCollider.center;
					BoneBox.size = StoredPart.PartCollider.size;
				}
				if (BoneSphere != null && StoredPart.PartSphereCollider != null)
				{
					BoneSphere.isTrigger = StoredPart.PartSphereCollider.isTrigger;
					BoneSphere.material = null;
					BoneSphere.center = StoredPart.PartSphereCollider.center;
					BoneSphere.radius = StoredPart.PartSphereCollider.radius;
				}
				if (BoneCapsule != null && StoredPart.PartCapsuleCollider != null)
				{
					BoneCapsule.isTrigger = StoredPart.PartCapsuleCollider.isTrigger;
					BoneCapsule.material = null;
					BoneCapsule.center = StoredPart.PartCapsuleCollider.center;
					BoneCapsule.radius = StoredPart.PartCapsuleCollider.radius;
					BoneCapsule.height = StoredPart.PartCapsuleCollider.height;
					BoneCapsule.direction = StoredPart.PartCapsuleCollider.direction;
				}
				if (BoneBody != null && StoredPart.PartRigidbody != null)
				{
					BoneBody.mass = StoredPart.PartRigidbody.mass;
					BoneBody.drag = StoredPart.PartRigidbody.drag;
					BoneBody.angularDrag = StoredPart.PartRigidbody.angularDrag;
					BoneBody.useGravity = StoredPart.PartRigidbody.useGravity;
					BoneBody.isKinematic = StoredPart.PartRigidbody.isKinematic;
					BoneBody.interpolation = StoredPart.PartRigidbody.interpolation;
					BoneBody.collisionDetectionMode = StoredPart.PartRigidbody.collisionDetectionMode;
					BoneBody.constraints = StoredPart.PartRigidbody.constraints;
				}
				if (BoneJoint != null && StoredPart.PartJoint != null)
				{
					// Each joint connects to the nearest rigidbody above its bone, its parent bone,
					// even when a sibling branch was walked just before it.
					LastBody = (Bones[i].parent != null) ? Bones[i].parent.GetComponentInParent<Rigidbody>() : null;
					if (LastBody != null)
					{
						BoneJoint.connectedBody = LastBody;
					}
					// The stored joint's settings are copied field by field; connectedBody is set
					// above from the parent bone instead.
					BoneJoint.anchor = StoredPart.PartJoint.anchor;
					BoneJoint.axis = StoredPart.PartJoint.axis;
					BoneJoint.autoConfigureConnectedAnchor = StoredPart.PartJoint.autoConfigureConnectedAnchor;
					BoneJoint.connectedAnchor = StoredPart.PartJoint.connectedAnchor;
					BoneJoint.swingAxis = StoredPart.PartJoint.swingAxis;
					BoneJoint.twistLimitSpring = StoredPart.PartJoint.twistLimitSpring;
					BoneJoint.lowTwistLimit = StoredPart.PartJoint.lowTwistLimit;
					BoneJoint.highTwistLimit = StoredPart.PartJoint.highTwistLimit;
					BoneJoint.swingLimitSpring = StoredPart.PartJoint.swingLimitSpring;
					BoneJoint.swing1Limit = StoredPart.PartJoint.swing1Limit;
					BoneJoint.swing2Limit = StoredPart.PartJoint.swing2Limit;
					BoneJoint.enableProjection = StoredPart.PartJoint.enableProjection;
					BoneJoint.projectionDistance = StoredPart.PartJoint.projectionDistance;
					BoneJoint.projectionAngle = StoredPart.PartJoint.projectionAngle;
					BoneJoint.breakForce = StoredPart.PartJoint.breakForce;
					BoneJoint.breakTorque = StoredPart.PartJoint.breakTorque;
					BoneJoint.enableCollision = StoredPart.PartJoint.enableCollision;
					BoneJoint.enablePreprocessing = StoredPart.PartJoint.enablePreprocessing;
					BoneJoint.massScale = StoredPart.PartJoint.massScale;
					BoneJoint.connectedMassScale = StoredPart.PartJoint.connectedMassScale;
				}
				// The last body met; each joint above looks up its own parent bone's body instead.
				if (BoneBody != null)
				{
					LastBody = BoneBody;
				}
			}
		}
	}


	/// <summary>
	/// Filled by StoreRagdoll and read by name in RebuildRagdoll.
	/// </summary>
	public List<RagdollPart> RagdollStorage = new List<RagdollPart>();
}
