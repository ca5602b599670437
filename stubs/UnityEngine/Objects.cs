// Stand-in for the Unity engine: objects, components, scripts and transforms, with the members that the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public virtual string name { get; set; }

		// Copies the object with its children and components; public fields that point into the copied tree point at the copies.
		public static Object Instantiate(Object original) {
			var map = new Dictionary<Object, Object>();
			// Only a GameObject can be copied here; any other Object throws InvalidCastException,
			// and only public fields are carried over. Unity also accepts a component, returning
			// the copied one, and also copies private fields marked SerializeField.
			GameObject copy = Copy(((GameObject)original).transform, null, map).gameObject;
			copy.name = original.name + "(Clone)";
			foreach(var pair in map) {
				if(pair.Key is Component && !(pair.Key is Transform)) {
					foreach(FieldInfo f in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
						object v = f.GetValue(pair.Key);
						f.SetValue(pair.Value, v is Object o && map.ContainsKey(o) ? map[o] : v);
					}
				}
			}
			return copy;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject copy = (GameObject)Instantiate(original);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		static Transform Copy(Transform t, Transform parent, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(t.name);
			go.layer = t.gameObject.layer;
			go.active = t.gameObject.active;
			Transform c = go.transform;
			c.p = parent;
			parent?.children.Add(c);
			c.localPosition = t.localPosition;
			c.localRotation = t.localRotation;
			c.localScale = t.localScale;
			map[t.gameObject] = go;
			map[t] = c;
			foreach(Component k in t.gameObject.components) {
				if(!(k is Transform)) {
					map[k] = go.AddComponent(k.GetType());
				}
			}
			foreach(Transform child in t.children) {
				Copy(child, c, map);
			}
			return c;
		}

		public static void Destroy(Object o) {
			// Only GameObjects can be destroyed here, and a component throws InvalidCastException;
			// Unity also removes single components.
			Host.doomed.Add((GameObject)o);
		}

		public static void DontDestroyOnLoad(Object o) {
			((GameObject)o).keep = true;
		}

		public static T[] FindObjectsOfType<T>() {
			return Host.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool active = true, keep, destroyed;
		public Transform transform;
		public int layer;

		public GameObject(string name = "New Game Object", params Type[] components) {
			this.name = name;
			transform = AddComponent<Transform>();
			foreach(Type t in components) {
				AddComponent(t);
			}
			Host.objects.Add(this);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public bool activeInHierarchy { get { return active && (transform.p == null || transform.p.gameObject.activeInHierarchy); } }

		public static GameObject Find(string name) {
			// Matches the exact name only; Unity's GameObject.Find also takes a path through the
			// hierarchy separated by '/'.
			return Host.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public void SetActive(bool b) {
			active = b;
		}

		public Component AddComponent(Type t) {
			Component c = (Component)Activator.CreateInstance(t);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public T GetComponent<T>() {
			return components.OfType<T>().FirstOrDefault();
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>() {
			return gameObject.components.OfType<T>().ToArray();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		public void StartCoroutine(IEnumerator routine) {
			Host.Resume(this, routine);
		}

		public void Invoke(string methodName, float time) {
			Host.invokes.Add(Tuple.Create(this, methodName, Time.time + time));
		}
	}

	public class Transform : Component {
		internal Transform p;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal Vector3 lossy { get { return p == null ? localScale : Vector3.Scale(p.lossy, localScale); } }

		public Vector3 position {
			get { return p == null ? localPosition : p.position + p.rotation * Vector3.Scale(p.lossy, localPosition); }
			set {
				Vector3 v = p == null ? value : Quaternion.Inverse(p.rotation) * (value - p.position);
				Vector3 s = p == null ? Vector3.one : p.lossy;
				localPosition = new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
			}
		}

		public Quaternion rotation {
			get { return p == null ? localRotation : p.rotation * localRotation; }
			set { localRotation = p == null ? value : Quaternion.Inverse(p.rotation) * value; }
		}

		public Vector3 eulerAngles { set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { set { localRotation = Quaternion.Euler(value); } }

		// Setting the parent keeps the world position and rotation.
		public Transform parent {
			get { return p; }
			set {
				Vector3 pos = position;
				Quaternion rot = rotation;
				p?.children.Remove(this);
				p = value;
				p?.children.Add(this);
				position = pos;
				rotation = rot;
			}
		}

		public Transform GetChild(int index) {
			return children[index];
		}

		// Unity 4 form: turns the object about its own position, angle in radians.
		public void RotateAround(Vector3 axis, float angle) {
			rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
	}
}
