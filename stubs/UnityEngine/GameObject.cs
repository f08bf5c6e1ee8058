// A stand-in for Unity's GameObject, not Unity itself: it holds its components, a Transform first.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		private bool active = true;

		public int layer { get; set; }

		public Transform transform { get; private set; }

		public GameObject(string name)
		{
			this.name = name;
			this.transform = (Transform)this.Attach(new Transform());
			Player.Add(this);
		}

		internal Component Attach(Component component)
		{
			component.gameObject = this;
			this.components.Add(component);
			return component;
		}

		/// <summary>
		/// Adds a new T and runs its Awake.
		/// </summary>
		public T AddComponent<T>() where T : Component
		{
			T component = (T)this.Attach((Component)Activator.CreateInstance(typeof(T), true));
			Player.Send(component, "Awake");
			return component;
		}

		public T GetComponent<T>()
		{
			return this.components.OfType<T>().FirstOrDefault();
		}

		public T[] GetComponents<T>()
		{
			return this.components.OfType<T>().ToArray();
		}

		/// <summary>
		/// This object's components and its descendants', active objects only.
		/// </summary>
		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			this.Collect(found);
			return found.ToArray();
		}

		private void Collect<T>(List<T> found)
		{
			if (!this.activeInHierarchy) {
				return;
			}
			found.AddRange(this.components.OfType<T>());
			for (int i = 0; i < this.transform.childCount; i++) {
				this.transform.GetChild(i).gameObject.Collect(found);
			}
		}

		public void SetActive(bool value)
		{
			this.active = value;
		}

		public bool activeSelf
		{
			get { return this.active; }
		}

		public bool activeInHierarchy
		{
			get { return this.active && (this.transform.parent == null || this.transform.parent.gameObject.activeInHierarchy); }
		}
	}
}
