// Stand-in for the Unity engine: cameras, physics, renderers, meshes, particles, audio and canvases.
// Nothing is drawn: renderers, materials and meshes keep what they are given, and audio prints what it plays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	// Orthographic, looking along +z.
	public class Camera : Behaviour {
		public float orthographicSize = 5;

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 p) {
			return transform.position + new Vector3((p.x * 2 / Screen.width - 1) * orthographicSize * aspect, (p.y * 2 / Screen.height - 1) * orthographicSize, p.z);
		}

		public Ray ScreenPointToRay(Vector3 p) {
			return new Ray(ScreenToWorldPoint(p), Vector3.forward);
		}

		internal bool Sees(Vector3 p) {
			Vector3 c = transform.position;
			return enabled && gameObject.activeInHierarchy && Mathf.Abs(p.x - c.x) <= orthographicSize * aspect && Mathf.Abs(p.y - c.y) <= orthographicSize;
		}
	}

	public abstract class Collider : Component {
		public bool enabled = true;

		// Distance along the ray to the collider, infinity where the ray misses it.
		internal abstract float Hit(Ray ray);
	}

	public class SphereCollider : Collider {
		public float radius = 0.5f;

		internal override float Hit(Ray ray) {
			Vector3 s = transform.lossy, o = ray.origin - transform.position;
			float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			float b = o.x * ray.direction.x + o.y * ray.direction.y + o.z * ray.direction.z;
			float d = b * b - (o.x * o.x + o.y * o.y + o.z * o.z) + r * r;
			float t = -b - Mathf.Sqrt(d);
			// Here a ray that starts inside the sphere hits it at distance 0, and a box behaves
			// the same way; Unity's Physics.Raycast does not detect colliders that contain the
			// ray's origin.
			return d < 0 || -b + Mathf.Sqrt(d) < 0 ? float.PositiveInfinity : Math.Max(t, 0);
		}
	}

	public class BoxCollider : Collider {
		public Vector3 size = Vector3.one;

		internal override float Hit(Ray ray) {
			Vector3 h = Vector3.Scale(size, transform.lossy) / 2, o = ray.origin - transform.position;
			float near = 0, far = float.PositiveInfinity;
			for(int i = 0; i < 3; i++) {
				float d = ray.direction[i], e = Math.Abs(h[i]);
				if(d == 0) {
					if(Math.Abs(o[i]) > e) {
						return far;
					}
				} else {
					float t1 = (-e - o[i]) / d, t2 = (e - o[i]) / d;
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
			}
			return near <= far ? near : float.PositiveInfinity;
		}
	}

	public static class Physics {
		// The nearest enabled collider of an active object on a layer in the mask.
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask = -1) {
			hit = new RaycastHit();
			foreach(GameObject g in Host.objects.Where(g => g.activeInHierarchy && (layerMask >> g.layer & 1) != 0)) {
				foreach(Collider c in g.components.OfType<Collider>().Where(c => c.enabled)) {
					float d = c.Hit(ray);
					if(d <= distance) {
						distance = d;
						hit.collider = c;
					}
				}
			}
			return hit.collider != null;
		}
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material material;

		/// <summary>
		/// material and sharedMaterial are one field here; in Unity, reading material gives this
		/// renderer its own copy.
		/// </summary>
		public Material sharedMaterial { get { return material; } set { material = value; } }
	}

	public class Material : Object {
		Dictionary<string, object> values = new Dictionary<string, object>();

		public Color color { set { SetColor("_Color", value); } }

		T Get<T>(string name, T otherwise) {
			return values.TryGetValue(name, out object v) ? (T)v : otherwise;
		}

		public void SetColor(string name, Color c) { values[name] = c; }
		public void SetFloat(string name, float f) { values[name] = f; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetTexture(string name, Texture2D t) { values[name] = t; }
		public void SetTextureOffset(string name, Vector2 offset) { values[name + " offset"] = offset; }
		public Vector2 GetTextureScale(string name) { return Get(name + " scale", Vector2.one); }
	}

	public class Texture2D : Object {
	}

	public class Mesh : Object {
		public Vector3[] vertices, normals;
		public int[] triangles;
		public Color[] colors;
		public Vector2[] uv;

		public void Clear() {
			vertices = normals = null;
			triangles = null;
			colors = null;
			uv = null;
		}
	}

	public class MeshFilter : Component {
		public Mesh mesh;

		public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
	}

	public class TextMesh : Component {
		public string text;
	}

	public class ParticleSystem : Component {
		/// <summary>
		/// Emit, Play, Stop and Clear do nothing here, unlike Unity, where they create, start, stop
		/// and remove particles.
		/// </summary>
		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color color) { }
		public void Play() { }
		public void Stop() { }
		public void Clear() { }
	}

	public class AudioClip : Object {
	}

	public class AudioListener : Behaviour {
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;

		public void Play() {
			Debug.Log("Audio plays " + clip?.name);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1) {
			Debug.Log("Audio plays " + clip?.name);
		}
	}

	public enum RenderMode { ScreenSpaceOverlay, WorldSpace }

	public class Canvas : Behaviour {
		public RenderMode renderMode;
	}
}
