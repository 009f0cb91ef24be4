// Jobs 14-20: MainScene, the sensor calibration scene, and the rules they rest on. The camera driver
// stand-in takes its camera count and its frame (a PGM) from PS3EYE_CAMERA_COUNT and PS3EYE_FRAME_FILE,
// the Kinect stand-in its depth frame from KINECT_DEPTH_FILE; each test sets them before the scene loads.
// UIMain hides the Kinect panel every frame (the sensor is held at PS3Eye); its tests show it first, as
// the sensor 0 would, since its handlers write labels that an inactive panel does not give.
using System;
using System.Globalization;
using System.IO;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class MainSceneTests : SceneTest
	{
		/// <summary>The frame's four quadrants: top-left, top-right, bottom-left, bottom-right (a 2x2 PGM the driver scales up).</summary>
		const byte TL = 50, TR = 100, BL = 150, BR = 200;

		static GameObject Canvas => GameObject.Find("MainCanvas");
		static UIPS3Eye Ps3 => Canvas.GetComponent<UIPS3Eye>();
		static UIKinect Kinect => Canvas.GetComponent<UIKinect>();
		static PS3EyeDocument Doc => GameObject.Find("Main Camera").GetComponent<PS3EyeDocument>();
		static GameObject View => GameObject.Find("OutputView");
		static Texture Shown(string name) => Find(name).GetComponent<Renderer>().material.mainTexture;
		static float Alpha => Canvas.GetComponent<CanvasGroup>().alpha;
		static bool Active(string name) => Find(name).activeInHierarchy;
		static string N(float v) => v.ToString(CultureInfo.InvariantCulture);
		static void Near(float expected, float actual) => Assert.InRange(actual, expected - 1e-3f, expected + 1e-3f);

		string FrameFile(params byte[] quadrants)
		{
			string path = Path.Combine(Path.GetDirectoryName(Persistent), "frame" + quadrants[0] + ".pgm");
			using (var f = File.Create(path))
			{
				byte[] head = System.Text.Encoding.ASCII.GetBytes("P5\n2 2\n255\n");
				f.Write(head, 0, head.Length);
				f.Write(quadrants, 0, 4);
			}
			return path;
		}

		/// <summary>Loads MainScene directly with that many cameras seeing the quadrant frame, and runs one frame.</summary>
		void Load(int cameras, bool viaManager = false)
		{
			NativeEnv("PS3EYE_CAMERA_COUNT", cameras.ToString());
			NativeEnv("PS3EYE_FRAME_FILE", FrameFile(TL, TR, BL, BR));
			if (viaManager)
			{
				StartBehindLicence();
				Do("click AdjustButton");
			}
			else Runner.Start("MainScene");
			Do("frames 1");
		}

		/// <summary>The Kinect panel as sensor 0 would show it (UIMain hides it again on the next frame).</summary>
		static void KinectPanel() => Find("PanelKinect").SetActive(true);

		/// <summary>Waits out the sandbox's 3 s start delay and clicks, which shows the overlay.</summary>
		void ShowOverlay() => Do("seconds 3.2", "mousedown 0", "frames 1", "mouseup 0", "frames 1");

		/// <summary>A left click at a screen point (button down for one frame, then up for one).</summary>
		void ClickAt(Vector3 p) => Do("mouse " + N(p.x) + " " + N(p.y), "mousedown 0", "frames 1", "mouseup 0", "frames 1");

		/// <summary>Where a point of OutputView's quad (local -0.5..0.5) shows on the screen.</summary>
		static Vector3 OnScreen(float x, float y) =>
			GameObject.Find("OutputCamera").GetComponent<Camera>().WorldToScreenPoint(View.transform.TransformPoint(new Vector3(x, y, 0)));

		/// <summary>Red byte at (col, row) of a texture, row 0 the bottom row.</summary>
		static byte Pixel(Texture t, int col, int row)
		{
			Assert.IsAssignableFrom<Texture>(t);
			byte[] data = t is Texture2D t2 ? t2.GetRawTextureData() : ((RenderTexture)t).GetRawTextureData();
			return data[(row * t.width + col) * 4];
		}

		/// <summary>The texture's top-left quadrant as seen (row high = top).</summary>
		static byte TopLeft(Texture t) => Pixel(t, t.width / 4, t.height * 3 / 4);

		static UIPS3Eye.Settings Saved(string file) =>
			JsonUtility.FromJson<UIPS3Eye.Settings>(File.ReadAllText(file));

		string P(string file) => Path.Combine(Persistent, file);

		public override void Dispose()
		{
			base.Dispose();
			Environment.SetEnvironmentVariable("KINECT_DEPTH_FILE", null);
		}

		[Fact]
		public void Capture_CamerasGiveFlippedTexturesAndTakeThePanelSettings()
		{
			Load(2);
			Assert.Equal(2, Doc.GetDevices().Length);
			Texture2D tex = Doc.GetPS3EyeTexture(0);
			Assert.Equal((640, 480), (tex.width, tex.height));
			// The camera's top rows are the texture's last rows (row 0 = bottom).
			Assert.Equal(TL, Pixel(tex, 0, 479));
			Assert.Equal(TR, Pixel(tex, 639, 479));
			Assert.Equal(BL, Pixel(tex, 0, 0));
			Assert.Equal(255, tex.GetRawTextureData()[3]);

			ShowOverlay();
			Do("type PanelPS3Eye/InputFieldGain 30", "toggle PanelPS3Eye/ToggleLeftRight on", "type PanelPS3Eye/InputFieldHue 7", "frames 1");
			Assert.Equal(30, PS3EyeDocument.getGain(0));
			Assert.True(PS3EyeDocument.getHFlip(0));
			Assert.Equal(7, PS3EyeDocument.getHue(0));
			Assert.Equal(20, PS3EyeDocument.getGain(1));
			Assert.False(PS3EyeDocument.getHFlip(1));

			Assert.Same(tex, Shown("PS3EyeView"));
			Do("dropdown PanelPS3Eye/DropdownPS3Eye 1", "frames 1");
			Assert.Same(Doc.GetPS3EyeTexture(1), Shown("PS3EyeView"));
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Fact]
		public void Overlay_HiddenDuringTheDelayShownByAClickHiddenByTimeout()
		{
			File.WriteAllText(P("app.json"), "{\"mapMode\":0,\"sensor\":0}");
			Load(1);
			Assert.Equal(0f, Alpha);
			Assert.False(Active("PanelPS3Eye"));
			Do("seconds 1", "mousedown 0", "frames 1", "mouseup 0", "seconds 1");
			Assert.Equal(0f, Alpha); // still in the sandbox's start delay
			Do("seconds 1.2");
			Assert.Equal(1f, Alpha);
			Assert.True(Active("PanelPS3Eye"));
			Assert.False(Active("PanelKinect"));
			Assert.False(Active("DropdownSensor"));
			Assert.Equal((1f / 30f).ToString(), Find("ButtonFPS").GetComponentInChildren<Text>().text);
			Assert.Equal((1, 2), (Canvas.GetComponent<UIMain>().GetSensorDevice(), Canvas.GetComponent<UIMain>().GetMapMode()));

			Canvas.GetComponent<UIMain>().TimeoutUI();
			Do("frames 1");
			Assert.Equal(0f, Alpha);
			Assert.False(Active("PanelPS3Eye"));
			Do("mousedown 0", "frames 1", "mouseup 0", "frames 1");
			Assert.Equal(1f, Alpha);
			Do("seconds 9.8");
			Assert.Equal(1f, Alpha);
			Do("seconds 0.2"); // the 10 s are used up
			Assert.Equal(0f, Alpha);

			Do("quit");
			UIMain.Settings app = JsonUtility.FromJson<UIMain.Settings>(File.ReadAllText(P("app.json")));
			Assert.Equal((2, 1), (app.mapMode, app.sensor));
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Fact]
		public void Ps3Panel_ListsCamerasAndEachControlSetsTheChosenSlot()
		{
			Load(2);
			ShowOverlay();
			var cams = Find("PanelPS3Eye/DropdownPS3Eye").GetComponent<Dropdown>();
			Assert.Equal(new[] { "摄像头 usb-ps3eye-0", "摄像头 usb-ps3eye-1" }, cams.options.ConvertAll(o => o.text));
			Assert.True(Find("PanelPS3Eye/ButtonRotate").GetComponent<Button>().interactable);

			Do("type PanelPS3Eye/InputFieldExposure 200", "type PanelPS3Eye/InputFieldContrast 41",
				"type PanelPS3Eye/InputFieldBrightness 42", "type PanelPS3Eye/InputFieldHue 43",
				"type PanelPS3Eye/InputFieldRedBalance 44", "type PanelPS3Eye/InputFieldBlueBalance 45",
				"type PanelPS3Eye/InputFieldGreenBalance 46", "type PanelPS3Eye/InputFieldGain 47",
				"toggle PanelPS3Eye/ToggleAutoGain on", "toggle PanelPS3Eye/ToggleAutoWhiteBalance on",
				"toggle PanelPS3Eye/ToggleUpDown on", "toggle PanelPS3Eye/ToggleLeftRight on",
				"dropdown PanelPS3Eye/DropdownCamLoc 3", "slider PanelPS3Eye/SliderZoom 12.5");
			Assert.Equal(new byte[] { 200, 41, 42, 43, 44, 45, 46, 47 }, new[] { Ps3.GetExposure(0), Ps3.GetContrast(0),
				Ps3.GetBrightness(0), Ps3.GetHue(0), Ps3.GetRedBalance(0), Ps3.GetBlueBalance(0), Ps3.GetGreenBalance(0), Ps3.GetGain(0) });
			Assert.True(Ps3.GetAutoGain(0) && Ps3.GetAutoWhiteBalance(0) && Ps3.GetVFlip(0) && Ps3.GetHFlip(0));
			Assert.Equal(3, Field<UIPS3Eye.Settings[]>(Ps3, "settingsInstances")[0].cameraLocation);
			Assert.Equal(12.5f, Ps3.GetTopomapZoomValue(0));
			Assert.Equal("缩放参数\n12.5", Find("PanelPS3Eye/InputFieldZoom").GetComponentInChildren<Text>().text);
			Do("click PanelPS3Eye/InputFieldZoom");
			Assert.Equal(0f, Ps3.GetTopomapZoomValue(0));
			Assert.Equal(0f, Find("PanelPS3Eye/SliderZoom").GetComponent<Slider>().value);

			// The other camera's slot refills every control; choosing the first again brings its values back.
			Do("dropdown PanelPS3Eye/DropdownPS3Eye 1");
			Assert.Contains("text=\"120\"", Show("PanelPS3Eye/InputFieldExposure"));
			Assert.Contains("isOn=False", Show("PanelPS3Eye/ToggleAutoGain"));
			Assert.Contains("value=0", Show("PanelPS3Eye/DropdownCamLoc"));
			Assert.Equal(120, Ps3.GetExposure(1));
			Do("dropdown PanelPS3Eye/DropdownPS3Eye 0");
			Assert.Contains("text=\"200\"", Show("PanelPS3Eye/InputFieldExposure"));
			Assert.Contains("isOn=True", Show("PanelPS3Eye/ToggleUpDown"));

			Do("click PanelPS3Eye/ButtonRotate", "click PanelPS3Eye/ButtonReset");
			UIPS3Eye.Settings s = Field<UIPS3Eye.Settings[]>(Ps3, "settingsInstances")[0];
			Assert.Equal(("usb-ps3eye-0", 120, 20, 0, false), (s.usbPath, (int)s.exposure, (int)s.gain, s.rotate, s.autoGain));
			Assert.Contains("text=\"120\"", Show("PanelPS3Eye/InputFieldExposure"));
			Assert.Contains("isOn=False", Show("PanelPS3Eye/ToggleLeftRight"));
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Fact] // no camera
		public void Ps3Panel_WithNoCameraEveryControlIsDisabled()
		{
			Load(0);
			ShowOverlay();
			Assert.Empty(Find("PanelPS3Eye/DropdownPS3Eye").GetComponent<Dropdown>().options);
			Assert.Null(Doc.GetPS3EyeTexture(0));
			Transform panel = Find("PanelPS3Eye").transform;
			Assert.True(panel.childCount >= 23);
			foreach (Transform control in panel)
			{
				Selectable s = control.GetComponent<Selectable>();
				Assert.True(s == null || !s.interactable || control.name == "ButtonOK", control.name);
			}
			Assert.False(View.transform.Find("SphereTL").gameObject.activeSelf);
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Fact]
		public void Corners_ClicksMarkInImagePixelsAndDragsMoveTheView()
		{
			Load(1);
			ShowOverlay();
			Do("click PanelPS3Eye/ButtonCalibrateTL", "frames 1");
			Assert.False(Active("PanelPS3Eye"));
			ClickAt(OnScreen(-0.25f, 0.25f)); // a quarter in from the image's top-left
			Near(160, Ps3.GetTL(0).x);
			Near(120, Ps3.GetTL(0).y);
			ClickAt(OnScreen(0.25f, 0.25f)); // marking goes on: the same corner again
			Near(480, Ps3.GetTL(0).x);
			Assert.Equal(new Vector2(640, 480), Ps3.GetBR(0));
			Do("mousedown 1", "frames 1", "mouseup 1", "frames 1");
			Assert.True(Active("PanelPS3Eye"));

			Do("click PanelPS3Eye/ButtonCalibrateBR", "frames 1");
			ClickAt(OnScreen(0.25f, -0.25f));
			Near(480, Ps3.GetBR(0).x);
			Near(360, Ps3.GetBR(0).y);
			Do("mousedown 1", "frames 1", "mouseup 1", "frames 1");

			// A drag while not marking: the world-space distance between the two hits.
			Camera cam = GameObject.Find("OutputCamera").GetComponent<Camera>();
			Vector3 a = new Vector3(900, 500, 0), b = new Vector3(1000, 560, 0);
			Physics.Raycast(cam.ScreenPointToRay(a), out RaycastHit ha);
			Physics.Raycast(cam.ScreenPointToRay(b), out RaycastHit hb);
			Do("mouse 900 500", "mousedown 0", "frames 1", "mouse 1000 560", "frames 1", "mouseup 0", "frames 1");
			Near(hb.point.x - ha.point.x, Ps3.GetMoveX(0));
			Near(hb.point.y - ha.point.y, Ps3.GetMoveY(0));
			Near(480, Ps3.GetBR(0).x);
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Fact] // reached from the manager; the OK button goes back
		public void Saving_OkButtonLeavesMainSceneAndWritesEverySlot()
		{
			Load(2, viaManager: true);
			Assert.Equal("MainScene", Host.ActiveScene);
			ShowOverlay();
			Do("dropdown PanelPS3Eye/DropdownPS3Eye 1", "type PanelPS3Eye/InputFieldGain 44", "click PanelPS3Eye/ButtonRotate",
				"dropdown PanelPS3Eye/DropdownCamLoc 1");
			Do("click PanelPS3Eye/ButtonOK", "frames 1");
			Assert.Equal("Empty", Host.ActiveScene);
			Do("frames 1");
			Assert.Equal("Manager", Host.ActiveScene);

			UIPS3Eye.Settings first = Saved(P("ps3eye0.json")), second = Saved(P("ps3eye1.json"));
			Assert.Equal(("usb-ps3eye-0", 20, 0), (first.usbPath, (int)first.gain, first.rotate));
			Assert.Equal(("usb-ps3eye-1", 44, 1, 1), (second.usbPath, (int)second.gain, second.rotate, second.cameraLocation));
			for (int i = 2; i < 16; i++) Assert.Equal(string.Empty, Saved(P("ps3eye" + i + ".json")).usbPath);
			Assert.False(File.Exists(P("ps3eye16.json")));
			Assert.True(File.Exists(P("settings.json")) && File.Exists(P("app.json")));
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Fact]
		public void SandboxView_ShowsTheDoubledFrameAfterTheDelayWithCornersAndCamera()
		{
			Load(1);
			Do("seconds 2.5");
			Assert.Null(Shown("OutputView"));
			Assert.False(View.transform.Find("SphereTL").gameObject.activeSelf);
			Do("seconds 0.7");
			Texture shown = Shown("OutputView");
			Assert.Equal((1280, 960), (shown.width, shown.height));
			Assert.Equal(TL, TopLeft(shown));
			Assert.Equal(new Vector3(-192, 144, 1), View.transform.localScale);
			Texture source = Shown("SmoothView");
			Assert.Equal((640, 480), (source.width, source.height));
			Assert.Equal(-192f, Find("SmoothView").transform.localScale.x);

			Transform tl = View.transform.Find("SphereTL"), tr = View.transform.Find("SphereTR"), br = View.transform.Find("SphereBR");
			Assert.Equal(new Vector3(-0.5f, 0.5f, -0.5f), tl.localPosition);
			Assert.Equal(new Vector3(0.5f, -0.5f, -0.5f), br.localPosition);
			Assert.Equal(tl.position, tl.GetComponent<LineRenderer>().GetPosition(0));
			Assert.Equal(tr.position, tl.GetComponent<LineRenderer>().GetPosition(1));
			Assert.Equal(br.position, tr.GetComponent<LineRenderer>().GetPosition(1));

			Do("mousedown 0", "frames 1", "mouseup 0", "frames 1", "slider PanelPS3Eye/SliderZoom 10", "frames 1");
			Assert.Equal(MainSceneBuilder.OutputCameraPosition + new Vector3(0, 0, 10), GameObject.Find("OutputCamera").transform.position);

			// A new frame reaches the view within 0.3 s, then the view holds it for 0.3 s.
			NativeEnv("PS3EYE_FRAME_FILE", FrameFile(BR, BL, TR, TL));
			int waited = 0;
			while (TopLeft(Shown("OutputView")) != BR && waited++ < 12) Do("frames 1");
			Assert.InRange(waited, 1, 11);
			NativeEnv("PS3EYE_FRAME_FILE", FrameFile(TL, TR, BL, BR));
			Do("frames 7");
			Assert.Equal(BR, TopLeft(Shown("OutputView")));
			Do("frames 4");
			Assert.Equal(TL, TopLeft(Shown("OutputView")));

			// A sensor change rebuilds the Sandbox: the old one cleans up (the view's own material back).
			Sandbox old = View.GetComponent<Sandbox>();
			typeof(SandboxController).GetField("lastSensorDevice", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.SetValue(View.GetComponent<SandboxController>(), 0);
			Do("frames 1");
			Assert.True(old == null);
			Assert.NotNull(View.GetComponent<Sandbox>());
			Assert.Null(Shown("OutputView"));
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Fact]
		public void KinectPanel_SlidersSetTheDepthRangeAndAreSaved()
		{
			// A depth frame whose top row is 2250 mm and the rest have no reading.
			byte[] raw = new byte[512 * 424 * 2];
			for (int x = 0; x < 512; x++) { raw[x * 2] = 2250 & 0xff; raw[x * 2 + 1] = 2250 >> 8; }
			string depth = Path.Combine(Path.GetDirectoryName(Persistent), "depth.raw");
			File.WriteAllBytes(depth, raw);
			Environment.SetEnvironmentVariable("KINECT_DEPTH_FILE", depth);
			Load(1);
			Texture2D tex = GameObject.Find("Main Camera").GetComponent<DepthDocument>().GetDepthTexture();
			Assert.Equal((512, 424), (tex.width, tex.height));
			Assert.Equal(127, Pixel(tex, 10, 423)); // 500..4000 mm: 2250 is half-way
			Assert.Equal(0, Pixel(tex, 10, 0));

			KinectPanel();
			Do("slider PanelKinect/SliderMax 3000", "frames 1");
			Assert.Equal(76, Pixel(tex, 10, 423));
			Assert.Contains("设备距沙盘底部高度：\n3000毫米", Show("PanelKinect/InputFieldMax"));
			KinectPanel();
			Do("toggle PanelKinect/ToggleUpDown on", "slider PanelKinect/SliderZoom 5");
			Assert.Equal((-1, 1, 5f), (Kinect.GetFlipUpDown(), Kinect.GetFlipLeftRight(), Kinect.GetTopomapZoomValue()));

			ShowOverlay();
			Assert.False(Active("PanelKinect")); // the sensor is held at PS3Eye

			Do("quit");
			UIKinect.Settings s = JsonUtility.FromJson<UIKinect.Settings>(File.ReadAllText(P("settings.json")));
			Assert.Equal((500f, 3000f, true, 5f), (s.minCaptureDistance, s.maxCaptureDistance, s.flipUpDown, s.topomapZoomValue));
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Fact] // reset
		public void KinectPanel_ResetRestoresTheDefaults()
		{
			Load(1);
			KinectPanel();
			Do("slider PanelKinect/SliderMin 1200", "toggle PanelKinect/ToggleLeftRight on", "click PanelKinect/ButtonReset");
			Assert.Equal((500, 4000, 1), (Kinect.GetMinCaptureDistance(), Kinect.GetMaxCaptureDistance(), Kinect.GetFlipLeftRight()));
			Assert.Contains("value=500", Show("PanelKinect/SliderMin"));
			Assert.Contains("isOn=False", Show("PanelKinect/ToggleLeftRight"));
		}

		[Fact] // rule: gain and sharpness are capped at 63 (and the driver gets the capped value)
		public void GainAndSharpness_AreCappedAt63()
		{
			Load(1);
			ShowOverlay();
			Do("type PanelPS3Eye/InputFieldGain 64", "type PanelPS3Eye/InputFieldSharpness 90", "type PanelPS3Eye/InputFieldExposure 250", "frames 1");
			Assert.Contains("text=\"63\"", Show("PanelPS3Eye/InputFieldGain"));
			Assert.Contains("text=\"63\"", Show("PanelPS3Eye/InputFieldSharpness"));
			Assert.Equal((63, 63, 250), ((int)PS3EyeDocument.getGain(0), (int)PS3EyeDocument.getSharpness(0), (int)PS3EyeDocument.getExposure(0)));
		}

		[Fact] // rule: Rotate cycles 0-3
		public void Rotate_CyclesThroughFourQuarterTurns()
		{
			Load(1);
			ShowOverlay();
			var seen = new System.Collections.Generic.List<int>();
			for (int i = 0; i < 5; i++) { Do("click PanelPS3Eye/ButtonRotate"); seen.Add(Ps3.GetRotate(0)); }
			Assert.Equal(new[] { 1, 2, 3, 0, 1 }, seen);
		}

		[Theory] // rule: Kinect min <= 3990, max >= 510, a gap of at least 10 (each case a different clamp)
		[InlineData("SliderMin 3995", 3990, 4000)]
		[InlineData("SliderMax 505", 500, 510)]
		[InlineData("SliderMax 2000|SliderMin 1995", 1995, 2005)]
		[InlineData("SliderMin 2000|SliderMax 2005", 1995, 2005)]
		public void KinectRange_KeepsItsLimitsAndGap(string moves, int min, int max)
		{
			Load(1);
			KinectPanel();
			foreach (string move in moves.Split('|')) Do("slider PanelKinect/" + move);
			Assert.Equal((min, max), ((int)Kinect.GetMinCaptureDistance(), (int)Kinect.GetMaxCaptureDistance()));
			Assert.Contains("value=" + min, Show("PanelKinect/SliderMin"));
			Assert.Contains("value=" + max, Show("PanelKinect/SliderMax"));
			Assert.Contains("：\n" + min + "毫米", Show("PanelKinect/InputFieldMin"));
		}

		[Fact] // rule: ps3eyeN.json are read back by usbPath, connected cameras first, unconnected ones kept
		public void SavedSlots_AreMatchedByUsbPath()
		{
			File.WriteAllText(P("ps3eye0.json"), "{\"usbPath\":\"usb-ps3eye-9\",\"gain\":11}");
			File.WriteAllText(P("ps3eye4.json"), "{\"usbPath\":\"usb-ps3eye-1\",\"gain\":100,\"rotate\":2,\"tl\":{\"x\":5,\"y\":6}}");
			Load(2);
			ShowOverlay();
			Assert.Equal(2, Find("PanelPS3Eye/DropdownPS3Eye").GetComponent<Dropdown>().options.Count);
			Assert.Equal(20, Ps3.GetGain(0));
			Assert.Equal((100, 2), (Ps3.GetGain(1), Ps3.GetRotate(1)));
			Assert.Equal(new Vector2(5, 6), Ps3.GetTL(1));
			Assert.Equal(new Vector2(640, 480), Ps3.GetBR(1)); // missing fields keep their defaults
			Do("dropdown PanelPS3Eye/DropdownPS3Eye 1"); // filling the fields writes nothing back
			Assert.Contains("text=\"100\"", Show("PanelPS3Eye/InputFieldGain"));

			Do("quit");
			Assert.Equal("usb-ps3eye-0", Saved(P("ps3eye0.json")).usbPath);
			Assert.Equal(("usb-ps3eye-1", 100), (Saved(P("ps3eye1.json")).usbPath, (int)Saved(P("ps3eye1.json")).gain));
			Assert.Equal(("usb-ps3eye-9", 11), (Saved(P("ps3eye2.json")).usbPath, (int)Saved(P("ps3eye2.json")).gain));
		}

		[Theory] // rule: the pixel work: the view's shape and where the frame's top-left quadrant shows per rotation
		[InlineData(0, TL, 192, 144)]
		[InlineData(1, BL, 144, 192)]
		[InlineData(2, BR, 192, 144)]
		[InlineData(3, TR, 144, 192)]
		public void Rotation_TurnsTheShownFrame(int rotate, byte topLeft, int viewW, int viewH)
		{
			Load(1);
			ShowOverlay();
			for (int i = 0; i < rotate; i++) Do("click PanelPS3Eye/ButtonRotate");
			Do("frames 1");
			Texture shown = Shown("OutputView");
			Assert.Equal((viewW * 20 / 3, viewH * 20 / 3), (shown.width, shown.height)); // 640x480 or 480x640, doubled
			Assert.Equal(topLeft, TopLeft(shown));
			Assert.Equal(new Vector3(-viewW, viewH, 1), View.transform.localScale);
			Assert.Equal(0, Host.ExceptionCount);
		}
	}
}
