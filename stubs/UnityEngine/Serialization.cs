// A stand-in for Unity's serialization, not Unity itself: JsonUtility.FromJsonOverwrite, and the field
// copy that Instantiate makes. Serialized are the public and [SerializeField] fields of value types,
// strings, objects, arrays and lists of them, and [Serializable] classes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			using (JsonDocument document = JsonDocument.Parse(json)) {
				Fill(objectToOverwrite, document.RootElement);
			}
		}

		private static void Fill(object target, JsonElement json)
		{
			foreach (FieldInfo field in Serialization.Fields(target.GetType())) {
				JsonElement value;
				if (json.TryGetProperty(field.Name, out value)) {
					field.SetValue(target, Read(value, field.FieldType, field.GetValue(target)));
				}
			}
		}

		private static object Read(JsonElement json, Type type, object current)
		{
			if (type == typeof(string)) {
				return json.GetString();
			}
			if (type == typeof(bool)) {
				return json.GetBoolean();
			}
			if (type.IsEnum) {
				return Enum.ToObject(type, json.GetInt32());
			}
			if (type.IsPrimitive) {
				return Convert.ChangeType(json.GetDouble(), type);
			}
			if (typeof(Object).IsAssignableFrom(type)) {
				return current;
			}
			Type element = Serialization.ElementType(type);
			if (element != null) {
				IList items = Serialization.NewList(type, json.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in json.EnumerateArray()) {
					Serialization.Put(items, i++, Read(item, element, null));
				}
				return items;
			}
			object target = current ?? Serialization.Create(type);
			Fill(target, json);
			return target;
		}
	}

	internal static class Serialization
	{
		private const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo field in t.GetFields(ALL | BindingFlags.DeclaredOnly)) {
					if ((field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && IsSerialized(field.FieldType)) {
						yield return field;
					}
				}
			}
		}

		private static bool IsSerialized(Type type)
		{
			Type element = ElementType(type);
			if (element != null) {
				return IsSerialized(element);
			}
			return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || IsSerializedClass(type);
		}

		private static bool IsSerializedClass(Type type)
		{
			return type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericType && !type.IsArray
				&& type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type);
		}

		/// <summary>
		/// The element type of an array or a List, null for any other type.
		/// </summary>
		internal static Type ElementType(Type type)
		{
			if (type.IsArray) {
				return type.GetElementType();
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				return type.GetGenericArguments()[0];
			}
			return null;
		}

		internal static IList NewList(Type type, int length)
		{
			if (type.IsArray) {
				return Array.CreateInstance(type.GetElementType(), length);
			}
			return (IList)Activator.CreateInstance(type);
		}

		internal static void Put(IList items, int index, object item)
		{
			if (items is Array) {
				items[index] = item;
			} else {
				items.Add(item);
			}
		}

		/// <summary>
		/// A new instance: through the parameterless constructor, or else through the shortest one
		/// with its parameters' default values, so that field initializers run. As in Unity, its
		/// serialized fields of [Serializable] classes are never null.
		/// </summary>
		internal static object Create(Type type)
		{
			if (type.IsValueType) {
				return Activator.CreateInstance(type);
			}
			ConstructorInfo constructor = type.GetConstructors(ALL).OrderBy(c => c.GetParameters().Length).First();
			object[] arguments = constructor.GetParameters().Select(p => p.HasDefaultValue ? p.DefaultValue
				: (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null)).ToArray();
			object created = constructor.Invoke(arguments);
			foreach (FieldInfo field in Fields(type)) {
				if (field.GetValue(created) == null && IsSerializedClass(field.FieldType)) {
					field.SetValue(created, Create(field.FieldType));
				}
			}
			return created;
		}

		internal static void CopyFields(object source, object target, Dictionary<Object, Object> clones)
		{
			foreach (FieldInfo field in Fields(source.GetType())) {
				field.SetValue(target, Copy(field.GetValue(source), clones));
			}
		}

		/// <summary>
		/// A copy as Instantiate makes it: objects inside the cloned hierarchy become their clones,
		/// other objects stay shared, arrays, lists and [Serializable] classes are copied deeply.
		/// </summary>
		private static object Copy(object value, Dictionary<Object, Object> clones)
		{
			if (value == null || value is string || value.GetType().IsValueType) {
				return value;
			}
			Object obj = value as Object;
			if ((object)obj != null) {
				Object clone;
				return clones.TryGetValue(obj, out clone) ? clone : obj;
			}
			IList items = value as IList;
			if (items != null) {
				IList copy = NewList(value.GetType(), items.Count);
				for (int i = 0; i < items.Count; i++) {
					Put(copy, i, Copy(items[i], clones));
				}
				return copy;
			}
			object target = Create(value.GetType());
			CopyFields(value, target, clones);
			return target;
		}
	}
}
