// Stand-in for the Unity engine, which can't run here: the members that src/ calls and the host's hooks.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Escape }
	public enum RuntimePlatform { Android, WindowsEditor }

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	}

	public struct Quaternion { public float x, y, z, w; }

	public struct Ray { public Vector3 origin; }

	public struct RaycastHit { public Transform transform; }

	public class WaitForSeconds
	{
		public float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// The scene, the frames and the coroutines.
	public static class Engine
	{
		public static List<GameObject> scene = new();
		internal static List<(MonoBehaviour owner, IEnumerator routine, float wake)> routines = new();
		internal static float time;

		public static void Frame(float dt)
		{
			Time.deltaTime = dt;
			time += dt;
			Input.down = Input.touchCount > 0 && !Input.held;
			Input.held = Input.touchCount > 0;
			foreach (var g in scene.ToArray())
				foreach (var c in g.components.ToArray())
					if (c is MonoBehaviour b && scene.Contains(g) && g.activeInHierarchy) {
						if (!b.started) { b.started = true; b.Send("Start"); }
						b.Send("Update");
					}
			foreach (var r in routines.ToArray())
				if (scene.Contains(r.owner.gameObject) && time + 1e-4f >= r.wake) {
					routines.Remove(r);
					r.owner.StartCoroutine(r.routine);
				}
		}
	}

	public class Object
	{
		public virtual string name { get; set; }

		public static Object Instantiate(Object original)
		{
			var prefab = (GameObject)original;
			// The clone gets only the name plus (Clone), the tag and the layer, with no
			// components; Unity's Instantiate copies the whole object with its components.
			return new GameObject(prefab.name + "(Clone)") { tag = prefab.tag, layer = prefab.layer };
		}

		/// <summary>
		/// Removes the object at once, whereas Unity destroys it at the end of the current frame.
		/// </summary>
		public static void Destroy(Object obj) { Engine.scene.Remove((GameObject)obj); }
		public static void DontDestroyOnLoad(Object obj) { ((GameObject)obj).kept = true; }
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		public readonly Transform transform;
		internal List<Component> components = new();
		internal bool activeSelf = true, kept;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.scene.Add(this);
		}

		internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public Animation animation => GetComponent<Animation>();
		public Camera camera => GetComponent<Camera>();
		public void SetActive(bool value) { activeSelf = value; }
		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
		public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

		public T AddComponent<T>() where T : Component, new()
		{
			var c = new T { gameObject = this };
			components.Add(c);
			(c as MonoBehaviour)?.Send("Awake");
			return c;
		}

		public static GameObject Find(string name) => Engine.scene.Find(g => g.name == name && g.activeInHierarchy);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.scene.FindAll(g => g.tag == tag && g.activeInHierarchy).ToArray();
		public static GameObject FindGameObjectWithTag(string tag) => Engine.scene.Find(g => g.tag == tag && g.activeInHierarchy);
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public override string name => gameObject.name;
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public Animation animation => gameObject.animation;
		public AudioSource audio => GetComponent<AudioSource>();
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		// Calls the message by name, as Unity does; an IEnumerator it returns runs as a coroutine.
		internal void Send(string message)
		{
			// GetMethod finds public methods only, so a private Start or Update is never called
			// here, unlike Unity, which calls private ones too.
			if (GetType().GetMethod(message)?.Invoke(this, null) is IEnumerator routine) StartCoroutine(routine);
		}

		// Runs the routine to its next yield (the frames resume it); an exception ends it, as Unity logs it and goes on.
		public void StartCoroutine(IEnumerator routine)
		{
			try {
				if (!routine.MoveNext()) return;
			} catch (Exception e) { Console.WriteLine("exception: " + e.Message); return; }
			var wait = routine.Current as WaitForSeconds;
			Engine.routines.Add((this, routine, Engine.time + (wait?.seconds ?? 0)));
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion localRotation;
		public Transform parent;

		// Turns about the up axis toward the target.
		public void LookAt(Transform target)
		{
			double half = Math.Atan2(target.position.x - position.x, target.position.z - position.z) / 2;
			localRotation = new Quaternion { y = (float)Math.Sin(half), w = (float)Math.Cos(half) };
		}
	}

	public class AnimationState { public float speed = 1; }

	public class Animation : Component
	{
		public Dictionary<string, AnimationState> states = new();
		public string playing, queued;
		public AnimationState this[string name] => states[name];
		public void Play(string name) { playing = name; queued = null; }
		public void Stop() { playing = null; }
		public bool IsPlaying(string name) => playing == name;
		public void CrossFadeQueued(string name) { queued = name; }
	}

	public class AudioClip : Object {}

	public class AudioSource : Component
	{
		public void PlayOneShot(AudioClip clip) { Console.WriteLine("sound: " + clip.name); }
	}

	public class TextMesh : Component { public string text; }

	public class ParticleSystem : Component
	{
		public void Play() { Console.WriteLine("particle: " + name); }
	}

	// A box of the given size around its object's position.
	public class Collider : Component { public Vector3 size; }

	// Screen point to world point one to one; the ray goes along z.
	public class Camera : Component
	{
		public Ray ScreenPointToRay(Vector3 point) => new Ray { origin = point };
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
		{
			hit = default;
			foreach (var g in Engine.scene) {
				var box = g.GetComponent<Collider>();
				Vector3 p = g.transform.position, o = ray.origin;
				if (box != null && g.activeInHierarchy && (layerMask >> g.layer & 1) == 1 && Math.Abs(o.x - p.x) <= box.size.x / 2
					&& Math.Abs(o.y - p.y) <= box.size.y / 2 && Math.Abs(o.z + distance / 2 - p.z) <= (box.size.z + distance) / 2) {
					hit.transform = g.transform;
					return true;
				}
			}
			return false;
		}
	}

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static string loadedLevelName;
		public static Action<string> onLoad;

		public static void LoadLevel(string name)
		{
			Console.WriteLine("load: " + name);
			loadedLevelName = name;
			// The new level replaces the scene within this call, whereas Unity finishes loading at
			// the next frame.
			Engine.scene.RemoveAll(g => !g.kept);
			onLoad?.Invoke(name);
		}
	}

	public static class Input
	{
		public static int touchCount;
		public static Vector3 mousePosition;
		public static List<KeyCode> keys = new();
		internal static bool down, held;
		/// <summary>
		/// The button number is ignored, unlike Unity, which reports each mouse button apart.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => down;
		public static bool GetKey(KeyCode key) => keys.Contains(key);
	}

	public static class Screen { public static int width = 800, height = 480; }
	public static class Time { public static float deltaTime; }

	public static class Random
	{
		static System.Random random = new();
		public static int Range(int min, int max) => random.Next(min, max);
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, int> ints = new();
		public static int GetInt(string key, int defaultValue) => ints.GetValueOrDefault(key, defaultValue);
		public static void SetInt(string key, int value) { ints[key] = value; }
		/// <summary>
		/// Values stay in memory only; Unity writes them to storage.
		/// </summary>
		public static void Save() {}
	}

	public static class Resources
	{
		public static Dictionary<string, Object> assets = new();
		public static Object Load(string path, Type type) => assets.GetValueOrDefault(path);
	}

	// Unity's bridge to Android's Java (here the GameFeat ad SDK): each call prints what was asked.
	public class AndroidJavaObject
	{
		readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		public override string ToString() => className;
		public void Call(string method, params object[] args) { Console.WriteLine("java: " + className + "." + method + "(" + string.Join(", ", args) + ")"); }
		public void CallStatic(string method, params object[] args) { Call(method, args); }
		public T GetStatic<T>(string field) => (T)(object)new AndroidJavaObject(className + "." + field);
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) {}
	}
}
