// Stand-in for the Unity engine (namespace UnityEngine), which is not rebuilt here: only the members
// the scripts in src/ call, plus what the example host needs to build a scene and feed it input.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name;
	}

	public class AudioClip : Object {}
	public class Texture2D : Object {}
	public class Sprite : Object {}

	public class GameObject : Object
	{
		/// <summary>Every object of the loaded scene, in creation order.</summary>
		public static readonly List<GameObject> all = new List<GameObject>();
		public string tag = "Untagged";
		public bool activeSelf = true;
		public readonly List<Component> components = new List<Component>();
		public readonly Transform transform;

		/// <summary>
		/// Unity's GameObject has no constructor taking a parent transform; this one sets the
		/// parent at creation and appends the object to all.
		/// </summary>
		public GameObject(string name, Transform parent = null)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			transform.SetParent(parent);
			all.Add(this);
		}

		public bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return all.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class MonoBehaviour : Component {}

	public class Transform : Component, IEnumerable
	{
		public Vector3 position;
		public Transform parent;
		readonly List<Transform> children = new List<Transform>();

		public void SetParent(Transform newParent)
		{
			parent?.children.Remove(this);
			parent = newParent;
			parent?.children.Add(this);
		}

		public int GetSiblingIndex()
		{
			// A root object gives 0 here, while Unity gives its index among the scene's root
			// objects.
			return parent == null ? 0 : parent.children.IndexOf(this);
		}

		public IEnumerator GetEnumerator()
		{
			return children.GetEnumerator();
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public static readonly Color black = new Color(0,0,0);

		public Color(float r, float g, float b, float a = 1)
		{
			this.r = r; this.g = g; this.b = b; this.a = a;
		}

		public static Color Lerp(Color from, Color to, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(from.r + (to.r-from.r)*t, from.g + (to.g-from.g)*t, from.b + (to.b-from.b)*t, from.a + (to.a-from.a)*t);
		}
	}

	public struct Vector3
	{
		public float x, y, z;
		public static readonly Vector3 up = new Vector3(0,1,0), down = new Vector3(0,-1,0), left = new Vector3(-1,0,0),
			right = new Vector3(1,0,0), forward = new Vector3(0,0,1);

		public Vector3(float x, float y, float z)
		{
			this.x = x; this.y = y; this.z = z;
		}

		public float magnitude { get { return (float)System.Math.Sqrt(Dot(this, this)); } }
		public Vector3 normalized { get { return magnitude > 0 ? this * (1/magnitude) : this; } }

		public void Normalize()
		{
			this = normalized;
		}

		public static float Dot(Vector3 a, Vector3 b)
		{
			return a.x*b.x + a.y*b.y + a.z*b.z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x+b.x, a.y+b.y, a.z+b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x-b.x, a.y-b.y, a.z-b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x*d, a.y*d, a.z*d); }
	}

	public static class Mathf
	{
		public const float PI = (float)System.Math.PI;
		public static float Clamp01(float value) { return value < 0 ? 0 : value > 1 ? 1 : value; }
		public static int Abs(int value) { return System.Math.Abs(value); }
		public static float Atan2(float y, float x) { return (float)System.Math.Atan2(y, x); }
		public static int CeilToInt(float value) { return (int)System.Math.Ceiling(value); }
		public static float Max(float a, float b) { return System.Math.Max(a, b); }
	}

	/// <summary>Kept in a plain file, key=value a line, so that values last across runs.</summary>
	public static class PlayerPrefs
	{
		public static string path = "PlayerPrefs.txt";

		static Dictionary<string,int> Load()
		{
			return File.Exists(path) ? File.ReadLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string,int>();
		}

		public static int GetInt(string key)
		{
			return Load().GetValueOrDefault(key);
		}

		public static void SetInt(string key, int value)
		{
			Dictionary<string,int> values = Load();
			values[key] = value;
			File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
		}

		public static void DeleteAll()
		{
			File.Delete(path);
		}
	}

	public enum KeyCode { R, Escape }

	/// <summary>Holds what the host sets each frame.</summary>
	public static class Input
	{
		public static Vector3 acceleration, mousePosition;
		public static bool leftButton;
		public static int touchCount;
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetMouseButton(int button) { return button == 0 && leftButton; }
	}

	public static class Time
	{
		public static float deltaTime, time;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1, SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width, height, sleepTimeout = SleepTimeout.SystemSetting;
	}

	/// <summary>An orthographic camera: orthographicSize world units from the screen's centre to its top.</summary>
	public class Camera : Component
	{
		public Color backgroundColor;
		public float orthographicSize = 5;

		public static Camera main
		{
			get { return GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>(); }
		}

		public Vector3 ScreenToWorldPoint(Vector3 point)
		{
			float unitsPerPixel = orthographicSize*2/Screen.height;
			return transform.position + new Vector3((point.x - Screen.width/2f)*unitsPerPixel, (point.y - Screen.height/2f)*unitsPerPixel, point.z);
		}
	}

	/// <summary>Playing a clip notes its name in heard, for the host to show.</summary>
	public class AudioSource : Component
	{
		public bool mute;
		public readonly List<string> heard = new List<string>();

		/// <summary>
		/// The volume argument is ignored here; in Unity it scales the clip's loudness.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volume)
		{
			if (!mute)
			{
				heard.Add(clip.name);
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message) { System.Console.WriteLine(message); }
	}

	public static class Application
	{
		public static bool quitRequested;
		/// <summary>
		/// Only sets quitRequested, which the example's input loop checks; in a built Unity player,
		/// Quit ends the application.
		/// </summary>
		public static void Quit() { quitRequested = true; }
	}

	public static class Random
	{
		static readonly System.Random generator = new System.Random();
		/// <summary>
		/// NextDouble never returns 1, whereas Unity's Random.value can return 1 as well as 0.
		/// </summary>
		public static float value { get { return (float)generator.NextDouble(); } }
	}
}
