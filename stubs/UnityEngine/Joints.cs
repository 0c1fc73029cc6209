// Stand-in for the engine's joints: they hold their settings; nothing is simulated.
namespace UnityEngine
{
	/// <summary>
	/// Empty here, whereas Unity's version holds limit, bounciness and contactDistance.
	/// </summary>
	public struct SoftJointLimit
	{
	}

	/// <summary>
	/// Empty here, whereas Unity's version holds spring and damper.
	/// </summary>
	public struct SoftJointLimitSpring
	{
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody;
		public Vector3 anchor;
		public Vector3 axis = Vector3.right;
		public bool autoConfigureConnectedAnchor = true;
		public Vector3 connectedAnchor;
		public float breakForce = Mathf.Infinity;
		public float breakTorque = Mathf.Infinity;
		public bool enableCollision;
		public bool enablePreprocessing = true;
		public float massScale = 1f;
		public float connectedMassScale = 1f;
	}

	public class CharacterJoint : Joint
	{
		public Vector3 swingAxis = Vector3.up;
		public SoftJointLimitSpring twistLimitSpring;
		public SoftJointLimit lowTwistLimit;
		public SoftJointLimit highTwistLimit;
		public SoftJointLimitSpring swingLimitSpring;
		public SoftJointLimit swing1Limit;
		public SoftJointLimit swing2Limit;
		public bool enableProjection;
		public float projectionDistance = 0.1f;
		public float projectionAngle = 180f;
	}

	public class ConfigurableJoint : Joint
	{
	}
}
