// The host's scene builders: each creates, at load, only the objects and components the scripts look up.
using UnityEngine;

namespace Example
{
	public static class Scenes
	{
		public static void RegisterAll()
		{
			ManagerScenes.Register();
			MainSceneBuilder.Register();
			ProjectorScenes.Register();
			Host.RegisterScene("PS3EyeSample", () => new GameObject("PS3EyeSample").AddComponent<PS3EyeSample>());
			Host.RegisterScene("PS3EyeLightTrackerSample", () => new GameObject("PS3EyeLightTrackerSample").AddComponent<PS3EyeLightTrackerSample>());
		}

		/// <summary>A UI child: a RectTransform and the given components.</summary>
		public static GameObject Ui(GameObject parent, string name, params System.Type[] components)
		{
			var all = new System.Type[components.Length + 1];
			all[0] = typeof(RectTransform);
			components.CopyTo(all, 1);
			return Child(parent, name, all);
		}

		/// <summary>A child object under parent, keeping its local values.</summary>
		public static GameObject Child(GameObject parent, string name, params System.Type[] components)
		{
			var go = new GameObject(name, components);
			if (parent != null) go.transform.SetParent(parent.transform, false);
			return go;
		}
	}
}
