// A stand-in for the Unity player loop, not Unity itself. Unity has no such class: the host calls
// RunFrame once a frame, and UnloadScene where Unity would load a new scene.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Player
	{
		private static readonly List<GameObject> scene = new List<GameObject>();
		private static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> messages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
		private static double time;

		internal static void Add(GameObject gameObject)
		{
			scene.Add(gameObject);
		}

		/// <summary>
		/// Runs one frame: pending Starts, then every Update of an enabled behaviour on an active
		/// object, then the destroys that are due. An exception is logged, as Unity does.
		/// </summary>
		public static void RunFrame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.frameCount++;
			time += deltaTime;
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject gameObject in scene) {
				foreach (Component component in gameObject.components) {
					if (component is MonoBehaviour) {
						behaviours.Add((MonoBehaviour)component);
					}
				}
			}
			foreach (string message in new[] { "Start", "Update" }) {
				foreach (MonoBehaviour behaviour in behaviours) {
					if (behaviour.isDestroyed || !behaviour.enabled || !behaviour.gameObject.activeInHierarchy || (message == "Start" && behaviour.started)) {
						continue;
					}
					behaviour.started = true;
					try {
						Send(behaviour, message);
					} catch (Exception e) {
						Debug.LogError(e);
					}
				}
			}
			foreach (KeyValuePair<Object, double> entry in destroys.ToArray()) {
				if (entry.Value <= time) {
					destroys.Remove(entry);
					DestroyNow(entry.Key);
				}
			}
		}

		/// <summary>
		/// Destroys every object at once, as loading a new scene does: every OnDestroy first.
		/// </summary>
		public static void UnloadScene()
		{
			GameObject[] all = scene.ToArray();
			foreach (GameObject gameObject in all) {
				foreach (Component component in gameObject.components.ToArray()) {
					Send(component, "OnDestroy");
				}
			}
			foreach (GameObject gameObject in all) {
				foreach (Component component in gameObject.components) {
					component.isDestroyed = true;
				}
				gameObject.isDestroyed = true;
			}
			scene.Clear();
			destroys.Clear();
		}

		internal static void DestroyLater(Object obj, float delay)
		{
			if (obj != null) {
				destroys.Add(new KeyValuePair<Object, double>(obj, time + delay));
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) {
				return;
			}
			GameObject gameObject = obj as GameObject;
			if (gameObject != null) {
				foreach (Component component in gameObject.components.ToArray()) {
					Send(component, "OnDestroy");
					component.isDestroyed = true;
				}
				while (gameObject.transform.childCount > 0) {
					Transform child = gameObject.transform.GetChild(0);
					child.parent = null;
					DestroyNow(child.gameObject);
				}
				gameObject.transform.parent = null;
				scene.Remove(gameObject);
			} else if (obj is Component) {
				Send((Component)obj, "OnDestroy");
				((Component)obj).gameObject.components.Remove((Component)obj);
			}
			obj.isDestroyed = true;
		}

		/// <summary>
		/// Calls the parameterless method of that name, private, protected or public, the most
		/// derived one, as Unity finds its messages.
		/// </summary>
		internal static void Send(Component component, string message)
		{
			Type type = component.GetType();
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, message);
			MethodInfo method;
			if (!messages.TryGetValue(key, out method)) {
				for (Type t = type; method == null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType) {
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				messages[key] = method;
			}
			if (method != null) {
				method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
		}
	}
}
