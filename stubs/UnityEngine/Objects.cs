// Stand-in for the game engine's object model (UnityEngine): objects, components, game objects
// and transforms, with only what the scripts call and what the host needs to build a scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>
		/// Only a null check; in Unity a destroyed object also tests false.
		/// </summary>
		public static implicit operator bool(Object o)
		{
			return o != null;
		}

		/// <summary>Copies a GameObject with its child tree into play and sends Awake to the copy.</summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			// Only a GameObject can be copied here, while Unity's Instantiate also takes a
			// component; the copy keeps the original's name, where Unity appends "(Clone)".
			GameObject copy = CloneTree((GameObject)original, null, map);
			foreach (var pair in map) {
				if (pair.Key is Component && !(pair.Key is Transform)) {
					CopyFields(pair.Key, pair.Value, map);
				}
			}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			copy.SetActive(true);
			foreach (var pair in map) {
				if (pair.Value is MonoBehaviour behaviour && behaviour.gameObject.inPlay) {
					behaviour.SendOnce("Awake");
				}
			}
			return copy;
		}

		/// <summary>A [Serializable] class of the scripts' own, which the serializer stores by value.</summary>
		internal static bool IsSerializedClass(Type type)
		{
			return type.IsClass && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type);
		}

		private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			var copy = new GameObject(source.name) { tag = source.tag };
			copy.SetActive(source.activeSelf);
			copy.transform.parent = parent;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component component in source.components.Skip(1)) {
				var clone = (Component)Activator.CreateInstance(component.GetType());
				clone.gameObject = copy;
				copy.components.Add(clone);
				map[component] = clone;
			}
			foreach (Transform child in source.transform.children.ToList()) {
				CloneTree(child.gameObject, copy.transform, map);
			}
			return copy;
		}

		private static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			// Copies every field, private ones included; Unity's copy carries only serialized
			// fields.
			for (Type type = source.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component) && type != typeof(object); type = type.BaseType) {
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					field.SetValue(target, CopyValue(field.GetValue(source), map));
				}
			}
		}

		private static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null || value is string || value.GetType().IsValueType) {
				return value;
			}
			if (map.TryGetValue(value, out object mapped)) {
				return mapped;
			}
			if (value is Array array) {
				var copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length && !array.GetType().GetElementType().IsValueType; i++) {
					copy.SetValue(CopyValue(array.GetValue(i), map), i);
				}
				return copy;
			}
			if (IsSerializedClass(value.GetType())) {
				object copy = Activator.CreateInstance(value.GetType());
				CopyFields(value, copy, map);
				return copy;
			}
			return value;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }

		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		public bool CompareTag(string tag)
		{
			return gameObject.tag == tag;
		}
	}

	public class Behaviour : Component
	{
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>The once-only messages (Awake, Start) this behaviour has had.</summary>
		private readonly HashSet<string> sent = new HashSet<string>();

		/// <summary>Calls the named message once, if the script has it.</summary>
		internal void SendOnce(string message)
		{
			if (sent.Add(message)) {
				Call(message, null);
			}
		}

		internal void Call(string message, object value)
		{
			MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null) {
				method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
			}
		}
	}

	public class GameObject : Object
	{
		/// <summary>The objects of the current scene, in the order they were made.</summary>
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		private bool active = true;
		/// <summary>
		/// Any string is taken as a tag, and FindWithTag with an unknown one gives null; Unity
		/// throws in both cases.
		/// </summary>
		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			AddComponent<Transform>();
			scene.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public bool activeSelf { get { return active; } }

		internal bool inPlay
		{
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					if (!t.gameObject.active) {
						return false;
					}
				}
				return scene.Contains(this);
			}
		}

		public T GetComponent<T>() where T : Component
		{
			return components.OfType<T>().FirstOrDefault();
		}

		/// <summary>Host: adds a component and fills its null [Serializable] class fields, as the serializer does.</summary>
		public T AddComponent<T>() where T : Component, new()
		{
			// No Awake here; Unity sends it at once when the object is active, while this stub
			// leaves it to Engine.Start or Instantiate.
			var component = new T { gameObject = this };
			foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public)) {
				if (field.GetValue(component) == null && IsSerializedClass(field.FieldType)) {
					field.SetValue(component, Activator.CreateInstance(field.FieldType));
				}
			}
			components.Add(component);
			return component;
		}

		public void SendMessage(string methodName, object value = null)
		{
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList()) {
				behaviour.Call(methodName, value);
			}
		}

		public void SetActive(bool value)
		{
			// Only sets the flag; Unity also sends OnEnable or OnDisable, and Awake on a first
			// activation.
			active = value;
		}

		public static GameObject FindWithTag(string tag)
		{
			return scene.FirstOrDefault(o => o.tag == tag && o.inPlay);
		}
	}

	public class Transform : Component
	{
		private Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		internal Quaternion localRotation = Quaternion.identity;

		public Transform parent
		{
			get { return parentTransform; }
			set {
				// The local position is kept, so the world position moves; Unity's parent setter
				// keeps the world position.
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
			set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
		}

		public Quaternion rotation
		{
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint(Vector3 point)
		{
			return position + rotation * point;
		}

		public void Rotate(Vector3 eulers)
		{
			rotation = rotation * Quaternion.Euler(eulers);
		}
	}
}
