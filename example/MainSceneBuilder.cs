// The host's builder for MainScene (the sensor calibration scene, reached from the Manager's AdjustButton):
// only the objects, components and field values that UIMain, UIPS3Eye, UIKinect, PS3EyeDocument,
// DepthDocument, PS3EyeView, SandboxController, Sandbox and DefaultModule look up. The persistent
// SceneManagerCanvas (AllSceneCtrl, for the PS3Eye OK button) comes from the Manager scene, not from here.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static class MainSceneBuilder
	{
		/// <summary>Where OutputCamera stands: in front of OutputView, far enough to see the 144x192 portrait view.</summary>
		public static readonly Vector3 OutputCameraPosition = new Vector3(0, 0, -170);

		public static void Register()
		{
			Host.RegisterScene("MainScene", Build);
		}

		static void Build()
		{
			// The sensor documents: their Awake (driver and sensor start) runs before any Start reads them.
			var mainCamera = new GameObject("Main Camera", typeof(Camera), typeof(PS3EyeDocument), typeof(DepthDocument));
			mainCamera.transform.position = new Vector3(0, 0, -500);

			// The overlay. It comes before OutputView, so UIMain holds the sensor at 1 before
			// SandboxController first builds the Sandbox.
			var canvas = new GameObject("MainCanvas", typeof(RectTransform), typeof(CanvasGroup), typeof(UIMain), typeof(UIPS3Eye), typeof(UIKinect));
			Dropdown(canvas, "DropdownMode", "模式 0", "模式 1", "真实沙盘");
			Dropdown(canvas, "DropdownSensor", "Kinect V2", "PS3Eye");
			Label(Scenes.Ui(canvas, "ButtonFPS", typeof(Button)), string.Empty);
			BuildPanelPS3Eye(canvas);
			BuildPanelKinect(canvas);

			// The calibration view: a quad of 1x1 local units (Sandbox scales it to 192x144 or 144x192,
			// mirrored), with a box collider for the clicks and drags, the corner markers at the image's
			// top-left and bottom-right, and the four corner spheres with their outline lines.
			var outputView = new GameObject("OutputView", typeof(MeshRenderer), typeof(AudioSource), typeof(BoxCollider), typeof(SandboxController));
			outputView.transform.localScale = new Vector3(192, 144, 1);
			outputView.GetComponent<BoxCollider>().size = new Vector3(1, 1, 0);
			Scenes.Child(outputView, "OutputViewTL").transform.localPosition = new Vector3(-0.5f, 0.5f, 0);
			Scenes.Child(outputView, "OutputViewBR").transform.localPosition = new Vector3(0.5f, -0.5f, 0);
			foreach (string corner in new[] { "SphereTL", "SphereTR", "SphereBL", "SphereBR" })
			{
				Scenes.Child(outputView, corner, typeof(LineRenderer)).transform.localScale = new Vector3(0.02f, 0.02f, 0.02f);
			}

			// Looks at OutputView along +z; Sandbox moves it by moveX, moveY and the zoom (a z offset,
			// so it is a perspective camera).
			var outputCamera = new GameObject("OutputCamera", typeof(Camera));
			outputCamera.transform.position = OutputCameraPosition;
			outputCamera.GetComponent<Camera>().fieldOfView = 60f;

			// The smoothed source image and the raw camera preview, beside the output view.
			var smoothView = new GameObject("SmoothView", typeof(MeshRenderer));
			smoothView.transform.position = new Vector3(400, 0, 0);
			smoothView.transform.localScale = new Vector3(192, 144, 1);
			var preview = new GameObject("PS3EyeView", typeof(MeshRenderer), typeof(PS3EyeView));
			preview.transform.position = new Vector3(-400, 0, 0);
			preview.transform.localScale = new Vector3(192, 144, 1);
		}

		static void BuildPanelPS3Eye(GameObject canvas)
		{
			GameObject panel = Scenes.Ui(canvas, "PanelPS3Eye");
			Dropdown(panel, "DropdownPS3Eye");
			Dropdown(panel, "DropdownCamLoc", Locations());
			Zoom(panel);
			Scenes.Ui(panel, "ToggleAutoGain", typeof(Toggle));
			Scenes.Ui(panel, "ToggleAutoWhiteBalance", typeof(Toggle));
			Scenes.Ui(panel, "ToggleUpDown", typeof(Toggle));
			Scenes.Ui(panel, "ToggleLeftRight", typeof(Toggle));
			foreach (string field in new[] { "Gain", "Exposure", "Sharpness", "Contrast", "Brightness", "Hue", "RedBalance", "BlueBalance", "GreenBalance" })
			{
				Scenes.Ui(panel, "InputField" + field, typeof(InputField));
			}
			foreach (string button in new[] { "ButtonRotate", "ButtonReset", "ButtonOK", "ButtonCalibrateTL", "ButtonCalibrateTR", "ButtonCalibrateBL", "ButtonCalibrateBR" })
			{
				Scenes.Ui(panel, button, typeof(Button));
			}
		}

		static void BuildPanelKinect(GameObject canvas)
		{
			GameObject panel = Scenes.Ui(canvas, "PanelKinect");
			// Capture distances in millimetres, within the sensor's reliable 500..4000.
			Slider(panel, "SliderMin", 500, 4000);
			Slider(panel, "SliderMax", 500, 4000);
			Label(Scenes.Ui(panel, "InputFieldMin", typeof(Button)), string.Empty);
			Label(Scenes.Ui(panel, "InputFieldMax", typeof(Button)), string.Empty);
			Zoom(panel);
			Scenes.Ui(panel, "ToggleUpDown", typeof(Toggle));
			Scenes.Ui(panel, "ToggleLeftRight", typeof(Toggle));
			Scenes.Ui(panel, "ButtonReset", typeof(Button));
			Scenes.Ui(panel, "ButtonOK", typeof(Button));
			Scenes.Ui(panel, "ButtonMarkMap", typeof(Button));
		}

		/// <summary>The zoom slider (the camera's z offset towards the view) and its readout button.</summary>
		static void Zoom(GameObject panel)
		{
			Slider(panel, "SliderZoom", 0, 150);
			Label(Scenes.Ui(panel, "InputFieldZoom", typeof(Button)), string.Empty);
		}

		static string[] Locations()
		{
			var names = new List<string>();
			for (int i = 1; i <= 16; i++) names.Add("位置 " + i);
			return names.ToArray();
		}

		static Text Label(GameObject parent, string text)
		{
			Text label = Scenes.Ui(parent, "Text", typeof(Text)).GetComponent<Text>();
			label.text = text;
			return label;
		}

		/// <summary>A dropdown with its options and a caption label showing the chosen one.</summary>
		static void Dropdown(GameObject parent, string name, params string[] options)
		{
			Dropdown dropdown = Scenes.Ui(parent, name, typeof(Dropdown)).GetComponent<Dropdown>();
			dropdown.captionText = Label(dropdown.gameObject, string.Empty);
			dropdown.captionText.name = "Label";
			dropdown.AddOptions(new List<string>(options));
		}

		static void Slider(GameObject parent, string name, float min, float max)
		{
			Slider slider = Scenes.Ui(parent, name, typeof(Slider)).GetComponent<Slider>();
			slider.maxValue = max;
			slider.minValue = min;
		}
	}
}
