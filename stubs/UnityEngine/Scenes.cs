// Part of the Unity engine stand-in: scenes, loaded at the end of the frame by the host's builders.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
		public bool isLoaded => !string.IsNullOrEmpty(name) && name == World.s_activeScene;
		public bool IsValid() => !string.IsNullOrEmpty(name);
	}

	public static class SceneManager
	{
		public static event UnityAction<Scene> sceneUnloaded;

		static readonly List<(string name, AsyncOperation op)> s_pending = new List<(string, AsyncOperation)>();

		public static Scene GetActiveScene() => new Scene { name = World.s_activeScene };

		public static Scene GetSceneByName(string name) => Host.s_scenes.ContainsKey(name) ? new Scene { name = name } : new Scene();

		/// <summary>
		/// The mode is ignored here: every load first unloads the active scene, unlike Unity, where
		/// Additive keeps the loaded scenes.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (sceneName == null || !Host.s_scenes.ContainsKey(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			var op = new AsyncOperation();
			s_pending.Add((sceneName, op));
			return op;
		}

		public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);

		/// <summary>Only the active scene is ever loaded: unloading it leaves the persistent objects.</summary>
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			if (sceneName == World.s_activeScene) Unload();
			return new AsyncOperation { progress = 1f };
		}

		public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadSceneAsync(scene.name);

		internal static void ProcessLoads()
		{
			while (s_pending.Count > 0)
			{
				var (name, op) = s_pending[0];
				s_pending.RemoveAt(0);
				Unload();
				World.s_activeScene = name;
				World.s_buildingScene = name;
				World.s_building = true;
				try
				{
					Host.s_scenes[name]();
				}
				finally
				{
					World.s_building = false;
					World.s_buildingScene = null;
				}
				World.AwakeNew();
				op.progress = 1f;
			}
		}

		static void Unload()
		{
			string old = World.s_activeScene;
			if (string.IsNullOrEmpty(old)) return;
			foreach (GameObject go in World.s_objects.ToArray())
			{
				if (Object.Alive(go) && go.transform.parent == null && !go.m_dontDestroy) World.DestroyNow(go);
			}
			World.s_activeScene = string.Empty;
			sceneUnloaded?.Invoke(new Scene { name = old });
		}

		internal static void Clear()
		{
			s_pending.Clear();
			sceneUnloaded = null;
		}
	}
}

namespace UnityEngine
{
	public class AsyncOperation
	{
		public float progress { get; internal set; }
		public bool isDone => progress >= 1f;
		/// <summary>
		/// This stub ignores the flag, so loads always finish. In Unity, false holds progress at
		/// 0.9 and keeps isDone false.
		/// </summary>
		public bool allowSceneActivation = true;
	}
}
