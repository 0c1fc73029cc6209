// Stand-in for the engine's Component: a part attached to a GameObject; forwards lookups and messages to it.
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject Owner;

		public GameObject gameObject { get { return Owner; } }
		public Transform transform { get { return Owner.transform; } }
		public string tag { get { return Owner.tag; } set { Owner.tag = value; } }
		public override string name { get { return Owner == null ? base.name : Owner.name; } set { Owner.name = value; } }
		public bool CompareTag(string tag) { return Owner.CompareTag(tag); }

		public T GetComponent<T>() { return Owner.GetComponent<T>(); }
		public T[] GetComponents<T>() { return Owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return Owner.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Owner.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>(bool includeInactive = false) { return Owner.GetComponentInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { Owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { Owner.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { Owner.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Owner.SendMessage(methodName, value, options); }
	}
}
