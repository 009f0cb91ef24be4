// Part of the Unity engine stand-in: time, input, application, resources, screen and the log.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1f;
		public static float maximumDeltaTime = 0.3333333f;
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
		internal static readonly bool[] s_mouseHeld = new bool[3], s_mouseDown = new bool[3], s_mouseUp = new bool[3];
		internal static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; internal set; }
		public static bool GetKey(KeyCode key) => s_held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => s_up.Contains(key);
		public static bool GetMouseButton(int button) => s_mouseHeld[button];
		public static bool GetMouseButtonDown(int button) => s_mouseDown[button];
		public static bool GetMouseButtonUp(int button) => s_mouseUp[button];
		/// <summary>
		/// An axis the host never set reads as 0 here, whereas Unity throws an ArgumentException
		/// for an axis name that is not set up in its Input Manager.
		/// </summary>
		public static float GetAxis(string axisName) => s_axes.TryGetValue(axisName, out float v) ? v : 0f;

		internal static void EndFrame()
		{
			s_down.Clear();
			s_up.Clear();
			Array.Clear(s_mouseDown, 0, 3);
			Array.Clear(s_mouseUp, 0, 3);
		}

		internal static void Clear()
		{
			EndFrame();
			s_held.Clear();
			Array.Clear(s_mouseHeld, 0, 3);
			s_axes.Clear();
			mousePosition = Vector3.zero;
		}
	}

	public static class Application
	{
		public static string persistentDataPath => Host.PersistentDataPath;
		public static string dataPath => Host.DataPath;
		public static bool isPlaying => !Host.QuitRequested;

		/// <summary>OnApplicationQuit on every behaviour, then OnDestroy on all, and the run ends.</summary>
		public static void Quit()
		{
			if (Host.QuitRequested) return;
			Host.QuitRequested = true;
			foreach (Component c in World.s_components.ToArray())
			{
				if (c.m_awoken && Object.Alive(c)) World.Send(c, "OnApplicationQuit");
			}
			foreach (GameObject go in World.s_objects.ToArray())
			{
				if (Object.Alive(go) && go.transform.parent == null) World.DestroyNow(go);
			}
		}
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			if (Host.s_resources.TryGetValue(path, out Object asset)) return asset;
			if (!Host.s_prefabBuilders.TryGetValue(path, out Action<GameObject> build)) return null;
			World.s_buildingAsset = true;
			try
			{
				var root = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
				build(root);
				Host.s_resources[path] = root;
				return root;
			}
			finally
			{
				World.s_buildingAsset = false;
			}
		}

		public static T Load<T>(string path) where T : Object => Load(path) as T;
		/// <summary>
		/// Unloads nothing and returns an operation already at progress 1, while Unity starts a
		/// real unload that finishes over later frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { progress = 1f };
	}

	public static class Screen
	{
		public static int width => Host.ScreenWidth;
		public static int height => Host.ScreenHeight;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}
}

namespace UnityEngine.Rendering
{
	/// <summary>The namespace is imported by UIKinect; one type makes it visible across assemblies.</summary>
	public enum ShadowCastingMode { Off, On }
}
