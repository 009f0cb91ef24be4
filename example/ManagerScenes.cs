// The host's builders for the Manager scene (SceneManagerCanvas with AllSceneCtrl), its two prefabs, the Empty
// scene and the game scenes named in StreamingAssets/Xml/SaveData.xml.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static class ManagerScenes
	{
		public const string Manager = "Manager", Empty = "Empty";

		/// <summary>Game scenes by name, with the cut mode each one holds.</summary>
		public static readonly (string name, SceneBase.CutMode mode)[] GameScenes =
		{
			("FruitTime", SceneBase.CutMode.TIME),
			("FruitCount", SceneBase.CutMode.COUNT),
			("FruitLevel", SceneBase.CutMode.LEVEL),
			("FruitWall", SceneBase.CutMode.TIME),
		};

		public static void Register()
		{
			Host.RegisterScene(Manager, BuildManager);
			Host.RegisterScene(Empty, () => new GameObject("EmptySceneInit").AddComponent<EmptySceneInit>());
			foreach (var (name, mode) in GameScenes)
			{
				Host.RegisterScene(name, () => BuildGame(mode));
			}
			Host.RegisterPrefab("SceneManager/Prefabs/UiItem", BuildUiItem);
			Host.RegisterPrefab("SceneManager/Prefabs/InputSound", root =>
			{
				// The hit sound is missing art: a blank half-second clip, so Play shows as playing.
				root.AddComponent<AudioSource>().clip = AudioClip.Create("InputSound", 22050, 1, 44100, false);
			});
		}

		/// <summary>
		/// SceneManagerCanvas and UiPanel: the menu under UiPanel (hidden by Init until the check passes), SettingPanel
		/// under UiPanel, the registration controls and the four countdown displays as the canvas's own children (the canvas
		/// outlives the Manager scene and shows the countdown in the game scenes). Everything starts active, because
		/// Init finds it with GameObject.Find before hiding the panels.
		/// </summary>
		static void BuildManager()
		{
			var canvas = new GameObject("SceneManagerCanvas", typeof(RectTransform));
			canvas.transform.position = new Vector3(960f, 540f, 0f);
			AllSceneCtrl ctrl = canvas.AddComponent<AllSceneCtrl>();
			ctrl.m_debugSceneName = "MainScene";
			ctrl.m_towDisplayAdjSceneName = "TwinProjector";
			ctrl.m_threeDisplayAdjSceneName = "TriProjector";
			ctrl.m_emptySceneName = Empty;
			ctrl.m_managerSceneName = Manager;

			// The menu is a scene object of its own: it goes with the Manager scene when the games start.
			GameObject panel = Scenes.Ui(null, "UiPanel");
			GameObject scroll = Scenes.Ui(panel, "UiScrollView");
			scroll.GetComponent<RectTransform>().sizeDelta = new Vector2(800f, 600f);
			GameObject viewport = Scenes.Ui(scroll, "UiViewport");
			Scenes.Ui(viewport, "UiContent");

			Scenes.Ui(panel, "ShowSetPanelButton", typeof(Button));
			Scenes.Ui(panel, "UiSelectToggle", typeof(Toggle));
			foreach (string b in new[] { "UiInputButton", "AdjustButton", "TwoDisplayAdjButton", "ThreeDisplayAdjButton", "UiExitButton" })
			{
				Scenes.Ui(panel, b, typeof(Button));
			}
			Scenes.Ui(panel, "UiTimeInputField", typeof(InputField));
			Scenes.Ui(panel, "UiCountInputField", typeof(InputField));

			// The seven group toggles are one toggle group: turning one on turns the others off.
			ToggleGroup group = panel.AddComponent<ToggleGroup>();
			foreach (string g in new[] { "Ground", "Wall", "Slide", "Trampoline", "Sand", "RC", "Displays" })
			{
				Scenes.Ui(panel, "Ui" + g + "Toggle", typeof(Toggle)).GetComponent<Toggle>().group = group;
			}

			GameObject settings = Scenes.Ui(panel, "SettingPanel");
			GameObject threshold = Scenes.Ui(settings, "LightThrshold");
			GameObject slider = Scenes.Ui(threshold, "LightThresholdSlider", typeof(Slider));
			Slider s = slider.GetComponent<Slider>();
			s.minValue = 0f;
			s.maxValue = 255f;
			s.wholeNumbers = true;
			GameObject handle = Scenes.Ui(Scenes.Ui(slider, "Handle Slide Area"), "Handle", typeof(Image));
			Scenes.Ui(handle, "LightThresholdText", typeof(Text));
			Scenes.Ui(Scenes.Ui(settings, "Orientation"), "OrientationToggle", typeof(Toggle));

			Scenes.Ui(canvas, "TimeText_Landscape", typeof(Text));
			Scenes.Ui(canvas, "TimeImage_Landscape", typeof(Image));
			Scenes.Ui(canvas, "TimeText_Portrait", typeof(Text));
			Scenes.Ui(canvas, "TimeImage_Portrait", typeof(Image));

			Scenes.Ui(canvas, "RegisterText", typeof(Text));
			Scenes.Ui(canvas, "RegisterImage", typeof(Image));
			Scenes.Ui(canvas, "RegisterButton", typeof(Button));
			Scenes.Ui(canvas, "RegisterInputField", typeof(InputField));
			Scenes.Ui(canvas, "RegisterErrorImage", typeof(Image));
		}

		/// <summary>A scene-list row: the thumbnail (its height spaces the rows) and the tick box, both under the root.</summary>
		static void BuildUiItem(GameObject root)
		{
			GameObject image = Scenes.Ui(root, "UiItemImage", typeof(RawImage));
			image.GetComponent<RectTransform>().sizeDelta = new Vector2(160f, 100f);
			Scenes.Ui(root, "UiItemToggle", typeof(Toggle));
		}

		/// <summary>
		/// A game scene: the two-projector rig (its QuadMarks hidden by HideQuadMark), a "Main Camera" rendering into
		/// the rig's rtFull, and "MainScripts" with the FruitSceneManager holding the scene's cut mode. The rig comes
		/// first so that Main.Awake has read its settings before SceneBase.Start reads the blend offset.
		/// </summary>
		static void BuildGame(SceneBase.CutMode mode)
		{
			Main rig = ProjectorScenes.BuildRig(2);
			rig.gameObject.AddComponent<HideQuadMark>();
			var camera = new GameObject("Main Camera").AddComponent<Camera>();
			camera.targetTexture = rig.rtFull;
			var game = new GameObject("MainScripts").AddComponent<FruitSceneManager>();
			game.m_cutMode = mode;
		}
	}
}
