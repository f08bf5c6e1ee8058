// A stand-in for Unity's Component, Behaviour, MonoBehaviour and Transform, not Unity itself.
// Setting a parent keeps the local position, rotation and scale.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return this.gameObject.transform; }
		}

		public override string name
		{
			get { return this.gameObject.name; }
			set { this.gameObject.name = value; }
		}

		public T GetComponent<T>()
		{
			return this.gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return this.gameObject.GetComponents<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return this.gameObject.GetComponentsInChildren<T>();
		}
	}

	public class Behaviour : Component
	{
		private bool isEnabled = true;

		public bool enabled
		{
			get { return this.isEnabled; }
			set { this.isEnabled = value; }
		}
	}

	/// <summary>
	/// Awake, Start, Update and OnDestroy are found by name and called by Player.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool started;
	}

	public class Transform : Component
	{
		private Transform parentTransform;
		private readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }

		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return this.parentTransform; }
			set {
				if ((object)this.parentTransform != null) {
					this.parentTransform.children.Remove(this);
				}
				this.parentTransform = value;
				if (value != null) {
					value.children.Add(this);
				}
			}
		}

		public int childCount
		{
			get { return this.children.Count; }
		}

		public Transform GetChild(int index)
		{
			return this.children[index];
		}
	}
}
