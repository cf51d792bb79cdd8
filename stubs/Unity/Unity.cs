// Stand-in for the Unity engine (UnityEngine.dll), which can't be had here: the engine's members
// that the project's scripts call, doing the plain work that lets them run. Engine is the host's
// part: it runs the frames that Unity's player loop would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
		// Pauses the editor in Unity; there is no editor here.
		public static void Break() { }
	}

	public class Object
	{
		public virtual string name { get; set; }
		internal bool destroyed;

		// A destroyed object counts as null, as in Unity.
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b) { return (!a && !b) || ReferenceEquals(a, b) && a; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o && this == o; }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static void Destroy(Object o)
		{
			if (o) o.OnDestroyed();
		}

		internal virtual void OnDestroyed() { destroyed = true; }

		// Copies a GameObject with its children (a prefab here holds no components), named with "(Clone)".
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var copy = Copy((GameObject)original);
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			return copy;
		}

		static GameObject Copy(GameObject original)
		{
			var copy = new GameObject(original.name);
			copy.transform.localScale = original.transform.localScale;
			foreach (Transform child in original.transform)
				Copy(child.gameObject).transform.parent = copy.transform;
			copy.SetActive(original.activeSelf);
			return copy;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
		}

		public Transform transform { get; }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			activeSelf = value;
			Engine.Awaken(this);
		}

		public T AddComponent<T>() where T : Component
		{
			var component = (T)Activator.CreateInstance(typeof(T));
			component.gameObject = this;
			components.Add(component);
			if (component is MonoBehaviour behaviour) Engine.behaviours.Add(behaviour);
			Engine.Awaken(this);
			return component;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

		// Depth first, from this object; inactive objects are passed over unless asked for.
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			if (includeInactive || activeInHierarchy)
			{
				found.AddRange(components.OfType<T>());
				foreach (Transform child in transform)
					found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
			}
			return found.ToArray();
		}

		internal override void OnDestroyed()
		{
			foreach (Transform child in transform)
				child.gameObject.OnDestroyed();
			foreach (var component in components.ToArray())
				component.OnDestroyed();
			transform.parent = null;
			base.OnDestroyed();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

		internal override void OnDestroyed()
		{
			gameObject.components.Remove(this);
			base.OnDestroyed();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public sealed class Coroutine
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal Coroutine waitingFor;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var coroutine = new Coroutine { routine = routine, owner = this };
			Engine.coroutines.Add(coroutine);
			Engine.Step(coroutine);
			return coroutine;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var coroutine in Engine.coroutines.Where(c => c.routine == routine))
				coroutine.done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (var coroutine in Engine.coroutines.Where(c => c.owner == this))
				coroutine.done = true;
		}

		internal override void OnDestroyed()
		{
			Engine.behaviours.Remove(this);
			StopAllCoroutines();
			if (awoken) Engine.Send(this, "OnDestroy");
			base.OnDestroyed();
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
	}

	public class Transform : Component, IEnumerable
	{
		readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Vector3 localScale = Vector3.one;
		public Vector3 position;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				Engine.Awaken(gameObject);
			}
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public Transform FindChild(string name) { return children.FirstOrDefault(c => c.name == name); }

		public Transform Find(string path)
		{
			var found = this;
			foreach (var name in path.Split('/'))
				found = found?.FindChild(name);
			return found;
		}

		// Over a copy, so that a loop may move or destroy children.
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		// Loads from the Resources folder beside the assemblies: a text file's text, or a blank
		// placeholder as an empty GameObject; null when there is no such file.
		public static Object Load(string path, Type type)
		{
			var folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			var file = Directory.Exists(folder)
				? Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
				: null;
			if (file == null) return null;
			if (type == typeof(TextAsset)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
			return new GameObject(Path.GetFileName(path));
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y) : this(x, y, 0f) { }
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 operator *(Vector3 v, float f) { return new Vector3(v.x * f, v.y * f, v.z * f); }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			return new Vector3(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t), Mathf.Lerp(a.z, b.z, t));
		}
	}

	public struct Quaternion
	{
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public struct Color
	{
		public float r, g, b, a;
	}

	public struct Bounds
	{
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 center { get; set; }
		public Vector3 size { get; set; }
	}

	public static class Mathf
	{
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }
	}

	public static class Time
	{
		public static float realtimeSinceStartup { get; internal set; }
		public static float deltaTime { get { return Engine.FrameStep * timeScale; } }
		public static float timeScale { get; set; } = 1f;
	}

	public enum KeyCode { None, Return, Escape, KeypadEnter }

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return Engine.keyDown == key; }
	}

	public static class PlayerPrefs
	{
		// Kept as lines "key=value" under the local application data folder, so that they outlast a restart.
		static string FilePath
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d", "prefs"); }
		}

		static Dictionary<string, string> Read()
		{
			return File.Exists(FilePath)
				? File.ReadAllLines(FilePath).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
				: new Dictionary<string, string>();
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Read().TryGetValue(key, out var value) ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			var prefs = Read();
			prefs[key] = value.ToString(CultureInfo.InvariantCulture);
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "=" + p.Value));
		}
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
		Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
		Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
		Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
		ChineseTraditional, Unknown
	}

	public static class Application
	{
		// The machine culture's English language name, e.g. "German (Germany)" gives German.
		public static SystemLanguage systemLanguage
		{
			get
			{
				var language = CultureInfo.CurrentUICulture.EnglishName.Split(" (")[0];
				return Enum.TryParse(language, out SystemLanguage parsed) ? parsed : SystemLanguage.Unknown;
			}
		}
	}

	public static class Screen
	{
		public static bool fullScreen { get; set; }
	}

	public class AudioClip : Object { }

	// The sound device is a line printed for each sound that starts.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;

		public void Play() { Played(clip); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { Played(clip); }
		internal static void Played(AudioClip clip) { if (clip) Console.WriteLine("[audio] " + clip.name); }
	}

	// No animation clips run here, so no state is ever playing.
	public class Animator : Behaviour
	{
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
	}

	public struct AnimatorStateInfo
	{
		public bool IsName(string name) { return false; }
	}

	/// <summary>
	/// The host's part: what the engine does around the scripts. Awake when a behaviour's object is
	/// first active in the hierarchy; each frame Start once, Update, then the coroutines started
	/// before the frame, and the clock moves by a fixed step.
	/// </summary>
	public static class Engine
	{
		public const float FrameStep = 1f / 60f;
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static KeyCode keyDown, keyPressed;

		/// <summary>Presses a key for the next frame.</summary>
		public static void PressKey(KeyCode key) { keyPressed = key; }

		public static void RunFrame()
		{
			// A coroutine started during this frame has run to its first yield: it goes on next frame.
			var resumed = coroutines.ToList();
			keyDown = keyPressed;
			keyPressed = KeyCode.None;
			var running = behaviours.Where(b => b.awoken && b.enabled && b.gameObject.activeInHierarchy).ToList();
			foreach (var behaviour in running.Where(b => !b.started))
			{
				behaviour.started = true;
				Send(behaviour, "Start");
			}
			foreach (var behaviour in running.Where(b => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy))
				Send(behaviour, "Update");
			foreach (var coroutine in resumed)
				Step(coroutine);
			keyDown = KeyCode.None;
			Time.realtimeSinceStartup += FrameStep;
		}

		// Depth first, in the order of creation: Awake for each behaviour whose object is now active.
		internal static void Awaken(GameObject gameObject)
		{
			if (!gameObject.activeInHierarchy) return;
			foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
			{
				behaviour.awoken = true;
				Send(behaviour, "Awake");
			}
			foreach (Transform child in gameObject.transform)
				Awaken(child.gameObject);
		}

		// Calls a message method by name, private ones too; what it throws is logged.
		internal static void Send(MonoBehaviour behaviour, string message)
		{
			for (var type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			{
				var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (method == null) continue;
				try { method.Invoke(behaviour, null); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
				return;
			}
		}

		// Runs a coroutine to its next yield, unless it waits for another one or its object is gone.
		internal static void Step(Coroutine coroutine)
		{
			if (!coroutine.done && (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy)) coroutine.done = true;
			if (!coroutine.done && (coroutine.waitingFor == null || coroutine.waitingFor.done))
			{
				try
				{
					coroutine.done = !coroutine.routine.MoveNext();
					coroutine.waitingFor = coroutine.done ? null : coroutine.routine.Current as Coroutine;
				}
				catch (Exception e)
				{
					coroutine.done = true;
					Debug.LogException(e);
				}
			}
			if (coroutine.done) coroutines.Remove(coroutine);
		}
	}
}

namespace AOT
{
	[AttributeUsage(AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type) { }
	}
}
