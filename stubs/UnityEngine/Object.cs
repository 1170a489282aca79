// Stand-in for the Unity engine, which these machines lack: its objects, components and the
// messages it sends. The host (a test or the example) plays the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;
		private bool destroyed;

		public static implicit operator bool (Object obj) {
			return obj != null && !obj.destroyed;
		}

		public static void Destroy (Object obj) {
			obj.destroyed = true;
			GameObject.scene.Remove(obj as GameObject);
		}

		public static T[] FindObjectsOfType<T> () where T : Object {
			return GameObject.scene.SelectMany(g => g.components.Prepend<Object>(g)).OfType<T>().ToArray();
		}
	}



	public sealed class GameObject : Object {
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		public readonly Transform transform;

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			scene.Add(this);
		}

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public static GameObject Find (string name) {
			return scene.FirstOrDefault(g => g.name == name);
		}

		public Component AddComponent (Type componentType) {
			Component component = (Component)Activator.CreateInstance(componentType);
			component.name = name;
			component.gameObject = this;
			// The engine's serializer gives a component's serialized lists as lists, never null.
			foreach (FieldInfo field in componentType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
				bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField));
				if (serialized && field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>) && field.GetValue(component) == null) {
					field.SetValue(component, Activator.CreateInstance(field.FieldType));
				}
			}
			components.Add(component);
			return component;
		}

		public T AddComponent<T> () where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent (Type type) {
			return components.FirstOrDefault(type.IsInstanceOfType);
		}

		public T GetComponent<T> () where T : Component {
			return (T)GetComponent(typeof(T));
		}

		// This object's components and those of every object under it.
		public T[] GetComponentsInChildren<T> () where T : Component {
			return scene.Where(g => g.transform.IsChildOf(transform)).SelectMany(g => g.components.OfType<T>()).ToArray();
		}

		/// <summary>
		/// Calls the method of that name on each script of this object, private ones too, as the
		/// engine's messages do. A Start that returns IEnumerator runs as a coroutine, and coroutines
		/// go on after Update, as the engine goes on with them each frame.
		/// </summary>
		public void SendMessage (string methodName, object value = null) {
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList()) {
				MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (method != null) {
					IEnumerator routine = method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { value }) as IEnumerator;
					if (routine != null) {
						behaviour.StartCoroutine(routine);
					}
				}
				if (methodName == "Update") {
					behaviour.ResumeCoroutines();
				}
			}
		}
	}



	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public AudioSource audio { get { return gameObject.audio; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }

		public T GetComponent<T> () where T : Component {
			return gameObject.GetComponent<T>();
		}
	}



	public class MonoBehaviour : Component {
		// Each running coroutine, with the time at which what it yielded has passed.
		private readonly Dictionary<IEnumerator, float> coroutines = new Dictionary<IEnumerator, float>();

		public void StartCoroutine (IEnumerator routine) {
			if (routine.MoveNext()) {
				WaitForSeconds wait = routine.Current as WaitForSeconds;
				coroutines[routine] = Time.time + (wait != null ? wait.seconds : 0);
			}
		}

		internal void ResumeCoroutines () {
			foreach (KeyValuePair<IEnumerator, float> coroutine in coroutines.ToList()) {
				if (Time.time >= coroutine.Value) {
					coroutines.Remove(coroutine.Key);
					StartCoroutine(coroutine.Key);
				}
			}
		}
	}



	// Positions go through the parents; rotation and scale are not modelled.
	public class Transform : Component {
		public Transform parent;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localEulerAngles;

		public Vector3 position {
			get { return parent ? parent.position + localPosition : localPosition; }
			set { localPosition = parent ? value - parent.position : value; }
		}

		public Quaternion rotation {
			get { return localRotation; }
			set { localRotation = value; }
		}

		public Vector3 InverseTransformPoint (Vector3 position) {
			return position - this.position;
		}

		public bool IsChildOf (Transform ancestor) {
			for (Transform t = this; t; t = t.parent) {
				if (t == ancestor) {
					return true;
				}
			}
			return false;
		}
	}



	public class WaitForSeconds {
		public readonly float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}



	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public RequireComponent (Type requiredComponent) {
		}
	}



	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {
	}
}
