// A stand-in for Unity's UnityEngine.Object, not Unity itself: a destroyed object compares equal to
// null, Destroy takes effect at the end of the frame, Instantiate clones a whole GameObject hierarchy.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private string objectName = string.Empty;
		internal bool isDestroyed;

		public virtual string name
		{
			get { return this.objectName; }
			set { this.objectName = value; }
		}

		public static void Destroy(Object obj)
		{
			Player.DestroyLater(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			Player.DestroyLater(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			Player.DestroyNow(obj);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			Player.DestroyNow(obj);
		}

		/// <summary>
		/// Clones the GameObject of original with all its children: new component instances, their
		/// serialized fields copied, references inside the hierarchy pointed at the clones, Awake run.
		/// Returns the clone of original.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			Component component = original as Component;
			GameObject source = component != null ? component.gameObject : (GameObject)(Object)original;
			Dictionary<Object, Object> clones = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(source, null, clones);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in clones) {
				if (pair.Key is Behaviour) {
					Serialization.CopyFields(pair.Key, pair.Value, clones);
					((Behaviour)pair.Value).enabled = ((Behaviour)pair.Key).enabled;
				}
			}
			foreach (Object clone in new List<Object>(clones.Values)) {
				if (clone is MonoBehaviour) {
					Player.Send((MonoBehaviour)clone, "Awake");
				}
			}
			return (T)clones[original];
		}

		private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> clones)
		{
			GameObject copy = new GameObject(source.name);
			copy.layer = source.layer;
			copy.SetActive(source.activeSelf);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			copy.transform.parent = parent;
			clones[source] = copy;
			clones[source.transform] = copy.transform;
			foreach (Component component in source.components) {
				if (!(component is Transform)) {
					clones[component] = copy.Attach((Component)Serialization.Create(component.GetType()));
				}
			}
			for (int i = 0; i < source.transform.childCount; i++) {
				CloneTree(source.transform.GetChild(i).gameObject, copy.transform, clones);
			}
			return copy;
		}

		private static bool IsNull(Object obj)
		{
			return ReferenceEquals(obj, null) || obj.isDestroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) {
				return IsNull(a) && IsNull(b);
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object obj)
		{
			return !IsNull(obj);
		}

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other) || (other == null && this.isDestroyed);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
