using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Editor tool: store a ragdoll's per-bone physics on one model, then rebuild it on another model
/// whose bones have the same names.
/// </summary>
public class CopyPasteRagdoll : MonoBehaviour
{
	[ContextMenu("Store Ragdoll")]
	public void StoreRagdoll()
	{
		Rigidbody[] componentsInChildren = base.GetComponentsInChildren<Rigidbody>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			// Each call appends, so storing twice keeps duplicates; lookups use the first match.
			this.RagdollStorage.Add(new RagdollPart(componentsInChildren[i].name, componentsInChildren[i].GetComponent<BoxCollider>(), componentsInChildren[i].GetComponent<SphereCollider>(), componentsInChildren[i].GetComponent<CapsuleCollider>(), componentsInChildren[i], componentsInChildren[i].GetComponent<CharacterJoint>()));
		}
	}


	private bool TryGetPartByName(string Name, out RagdollPart Part)
	{
		Part = null;
		for (int i = 0; i < this.RagdollStorage.Count; i++)
		{
			// Matching is by name only, so bones with duplicate names all receive the first stored
			// part.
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
		Transform[] componentsInChildren = base.GetComponentsInChildren<Transform>();
		Rigidbody rigidbody = null;
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			RagdollPart ragdollPart;
			if (this.TryGetPartByName(componentsInChildren[i].name, out ragdollPart))
			{
				BoxCollider boxCollider = componentsInChildren[i].gameObject.GetComponent<BoxCollider>();
				SphereCollider sphereCollider = componentsInChildren[i].gameObject.GetComponent<SphereCollider>();
				CapsuleCollider capsuleCollider = componentsInChildren[i].gameObject.GetComponent<CapsuleCollider>();
				Rigidbody rigidbody2 = componentsInChildren[i].gameObject.GetComponent<Rigidbody>();
				CharacterJoint characterJoint = componentsInChildren[i].gameObject.GetComponent<CharacterJoint>();
				if (boxCollider == null && ragdollPart.PartCollider != null)
				{
					boxCollider = componentsInChildren[i].gameObject.AddComponent<BoxCollider>();
				}
				if (sphereCollider == null && ragdollPart.PartSphereCollider != null)
				{
					sphereCollider = componentsInChildren[i].gameObject.AddComponent<SphereCollider>();
				}
				if (capsuleCollider == null && ragdollPart.PartCapsuleCollider != null)
				{
					capsuleCollider = componentsInChildren[i].gameObject.AddComponent<CapsuleCollider>();
				}
				if (rigidbody2 == null && ragdollPart.PartRigidbody != null)
				{
					rigidbody2 = componentsInChildren[i].gameObject.AddComponent<Rigidbody>();
				}
				if (characterJoint == null && ragdollPart.PartJoint != null)
				{
					characterJoint = componentsInChildren[i].gameObject.AddComponent<CharacterJoint>();
				}
				// Each part is copied only where the stored part recorded it; a component the bone
				// already had without stored data is left as it is.
				if (boxCollider != null && ragdollPart.PartCollider != null)
				{
					boxCollider.isTrigger = ragdollPart.PartCollider.isTrigger;
					// Physic materials are cleared, not copied.
					boxCollider.material = null;
					boxCollider.center = ragdollPart.PartCollider.center;
					boxCollider.size = ragdollPart.PartCollider.size;
				}
				if (sphereCollider != null && ragdollPart.PartSphereCollider != null)
				{
					sphereCollider.isTrigger = ragdollPart.PartSphereCollider.isTrigger;
					sphereCollider.material = null;
					sphereCollider.center = ragdollPart.PartSphereCollider.center;
					sphereCollider.radius = ragdollPart.PartSphereCollider.radius;
				}
				if (capsuleCollider != null && ragdollPart.PartCapsuleCollider != null)
				{
					capsuleCollider.isTrigger = ragdollPart.PartCapsuleCollider.isTrigger;
					capsuleCollider.material = null;
					capsuleCollider.center = ragdollPart.PartCapsuleCollider.center;
					capsuleCollider.radius = ragdollPart.PartCapsuleCollider.radius;
					capsuleCollider.height = ragdollPart.PartCapsuleCollider.height;
					capsuleCollider.direction = ragdollPart.PartCapsuleCollider.direction;
				}
				if (rigidbody2 != null && ragdollPart.PartRigidbody != null)
				{
					rigidbody2.mass = ragdollPart.PartRigidbody.mass;
					rigidbody2.drag = ragdollPart.PartRigidbody.drag;
					rigidbody2.angularDrag = ragdollPart.PartRigidbody.angularDrag;
					rigidbody2.useGravity = ragdollPart.PartRigidbody.useGravity;
					rigidbody2.isKinematic = ragdollPart.PartRigidbody.isKinematic;
					rigidbody2.interpolation = ragdollPart.PartRigidbody.interpolation;
					rigidbody2.collisionDetectionMode = ragdollPart.PartRigidbody.collisionDetectionMode;
					rigidbody2.constraints = ragdollPart.PartRigidbody.constraints;
				}
				if (characterJoint != null && ragdollPart.PartJoint != null)
				{
					// Each joint connects to the nearest rigidbody above its bone, its parent bone,
					// even when a sibling branch was walked just before it.
					rigidbody = (componentsInChildren[i].parent != null) ? componentsInChildren[i].parent.GetComponentInParent<Rigidbody>() : null;
					if (rigidbody != null)
					{
						characterJoint.connectedBody = rigidbody;
					}
					characterJoint.anchor = ragdollPart.PartJoint.anchor;
					characterJoint.axis = ragdollPart.PartJoint.axis;
					characterJoint.autoConfigureConnectedAnchor = ragdollPart.PartJoint.autoConfigureConnectedAnchor;
					characterJoint.connectedAnchor = ragdollPart.PartJoint.connectedAnchor;
					characterJoint.swingAxis = ragdollPart.PartJoint.swingAxis;
					characterJoint.twistLimitSpring = ragdollPart.PartJoint.twistLimitSpring;
					characterJoint.lowTwistLimit = ragdollPart.PartJoint.lowTwistLimit;
					characterJoint.highTwistLimit = ragdollPart.PartJoint.highTwistLimit;
					characterJoint.swingLimitSpring = ragdollPart.PartJoint.swingLimitSpring;
					characterJoint.swing1Limit = ragdollPart.PartJoint.swing1Limit;
					characterJoint.swing2Limit = ragdollPart.PartJoint.swing2Limit;
					characterJoint.enableProjection = ragdollPart.PartJoint.enableProjection;
					characterJoint.projectionDistance = ragdollPart.PartJoint.projectionDistance;
					characterJoint.projectionAngle = ragdollPart.PartJoint.projectionAngle;
					characterJoint.breakForce = ragdollPart.PartJoint.breakForce;
					characterJoint.breakTorque = ragdollPart.PartJoint.breakTorque;
					characterJoint.enableCollision = ragdollPart.PartJoint.enableCollision;
					characterJoint.enablePreprocessing = ragdollPart.PartJoint.enablePreprocessing;
					characterJoint.massScale = ragdollPart.PartJoint.massScale;
					characterJoint.connectedMassScale = ragdollPart.PartJoint.connectedMassScale;
				}
				// The last body met; each joint above looks up its own parent bone's body instead.
				if (rigidbody2 != null)
				{
					rigidbody = rigidbody2;
				}
			}
		}
	}


	public List<RagdollPart> RagdollStorage = new List<RagdollPart>();
}
