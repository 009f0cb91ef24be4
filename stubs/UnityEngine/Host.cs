// Part of the Unity engine stand-in: what the host program (example/, tests/) calls to build scenes and prefabs,
// give input, run frames and set the folders, screen and displays.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Action<GameObject>> s_prefabBuilders = new Dictionary<string, Action<GameObject>>();
		internal static readonly Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
		internal static int s_exceptions;

		/// <summary>Seconds a frame lasts before Time.timeScale.</summary>
		public static float FrameTime = 1f / 30f;
		public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "persistent");
		public static string DataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
		public static int ScreenWidth = 1920, ScreenHeight = 1080;
		/// <summary>How many displays are connected.</summary>
		public static int DisplayCount = 1;
		/// <summary>True while the host is clicking a UI control.</summary>
		public static bool PointerOverUI;
		public static bool QuitRequested { get; internal set; }
		/// <summary>Exceptions thrown by the scripts' messages so far (each one is logged).</summary>
		public static int ExceptionCount => s_exceptions;

		public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }
		public static void RegisterPrefab(string path, Action<GameObject> build) { s_prefabBuilders[path] = build; s_resources.Remove(path); }

		/// <summary>Loads a scene at once, as the first scene of a build is.</summary>
		public static void LoadScene(string name)
		{
			SceneManagement.SceneManager.LoadSceneAsync(name);
			World.EndOfFrame();
		}

		public static string ActiveScene => World.s_activeScene;

		/// <summary>Runs frames: Start where due, Update, then destroys and scene loads; input edges last one frame.</summary>
		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames && !QuitRequested; i++)
			{
				Time.deltaTime = Math.Min(FrameTime, Time.maximumDeltaTime) * Time.timeScale;
				Time.time += Time.deltaTime;
				Time.frameCount++;
				World.Frame();
				Input.EndFrame();
			}
		}

		public static void KeyDown(KeyCode key) { Input.s_held.Add(key); Input.s_down.Add(key); }
		public static void KeyUp(KeyCode key) { Input.s_held.Remove(key); Input.s_up.Add(key); }
		public static bool KeyHeld(KeyCode key) => Input.s_held.Contains(key);
		public static void MouseDown(int button) { Input.s_mouseHeld[button] = true; Input.s_mouseDown[button] = true; }
		public static void MouseUp(int button) { Input.s_mouseHeld[button] = false; Input.s_mouseUp[button] = true; }
		public static bool MouseHeld(int button) => Input.s_mouseHeld[button];
		public static Vector3 MousePosition { get { return Input.mousePosition; } set { Input.mousePosition = value; } }
		public static void SetAxis(string name, float value) { Input.s_axes[name] = value; }

		/// <summary>Every live object in creation order, active or not (for the host's lookups).</summary>
		public static IEnumerable<GameObject> AllObjects()
		{
			foreach (GameObject go in World.s_objects.ToArray())
			{
				if (Object.Alive(go)) yield return go;
			}
		}

		/// <summary>Forgets the world, its events, time and input; registered scenes and prefabs stay.</summary>
		public static void Reset()
		{
			World.Clear();
			SceneManagement.SceneManager.Clear();
			Input.Clear();
			Display.Reset();
			Time.timeScale = 1f;
			Time.time = 0;
			QuitRequested = false;
			PointerOverUI = false;
			s_exceptions = 0;
		}
	}
}
