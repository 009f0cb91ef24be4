// Jobs 1-9, 12, 13 and 27: the Manager scene (registration, menu, scene list, settings, start, exit, the way back)
// and the game scenes it rotates, with the rules they rest on (countdown, COUNT and LEVEL switching, camera
// mapping, PLAY/NOPLAY, score, RunData.xml read back).
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SandSDKWrapper;

namespace Tests
{
	/// <summary>
	/// Runs the Manager scene and the game scenes it loads inside the test host. The constructor
	/// points the native touch reader at a per-test file, so each test controls the touch input
	/// that the game scenes receive.
	/// </summary>
	public class ManagerTests : SceneTest
	{
		readonly string m_touchFile;

		public ManagerTests()
		{
			m_touchFile = Path.Combine(Persistent, "touches.txt");
			// The environment variable has to be set before any scene starts. After that, whatever
			// Touches writes to this file is what the touch reader delivers.
			NativeEnv("SANDSDK_TOUCH_FILE", m_touchFile);
		}

		string RunDataPath => Path.Combine(Data, "StreamingAssets", "Xml", "RunData.xml");
		/// <summary>
		/// Looks the scene manager up again on each call. After a scene reload this returns the new
		/// instance, which is why tests can compare it with Assert.Same or Assert.NotSame.
		/// </summary>
		static FruitSceneManager Game => GameObject.Find("MainScripts").GetComponent<FruitSceneManager>();
		/// <summary>
		/// Reads the private row toggles of the scene list through reflection. There is one toggle
		/// per scene in the group that is currently shown.
		/// </summary>
		static Toggle[] Rows(AllSceneCtrl c) => Field<Toggle[]>(c, "m_itemToggles");
		static bool Active(string name) => Find(name).activeInHierarchy;
		static string Text(string name) => Find(name).GetComponent<Text>().text;

		/// <summary>ps3eyeN.json as the calibration scene saves it; only one with a usbPath counts as a camera.</summary>
		void CameraFile(int n, string usbPath, string extra = "")
		{
			// The extra text is placed inside the JSON object, so it must begin with a comma. For
			// example, extra ",\"rotate\":1" produces
			// {"usbPath":"x","cameraLocation":0,"rotate":1}.
			File.WriteAllText(Path.Combine(Persistent, "ps3eye" + n + ".json"),
				"{\"usbPath\":\"" + usbPath + "\",\"cameraLocation\":" + n + extra + "}");
		}

		/// <summary>RunData.xml as WriteXml lays it out; marks are the GroundName and WallName ticks.</summary>
		void RunData(int choose, int time, int count = 1, int mode = 0, string ground = "0,0,0", string wall = "0", int ori = 0, int light = 90)
		{
			// Splits the marks on commas and drops empty entries, so null or "" gives an empty
			// group element. For example, "1,0,1" becomes Data0, Data1 and Data2 with the values
			// 1, 0 and 1.
			string Group(string name, string marks) => "<" + name + ">" + string.Concat((marks ?? "").Split(',', System.StringSplitOptions.RemoveEmptyEntries)
				.Select((m, i) => "<Data" + i + " value=\"" + m + "\"/>")) + "</" + name + ">";
			string Value(string name, object v) => "<" + name + " value=\"" + v + "\"/>";
			// Each value is written with its ToString result. Sound is passed as the string "0.5"
			// so the written value does not depend on culture formatting.
			File.WriteAllText(RunDataPath, "<root>" + Value("GameTime", time) + Value("GameCount", count) + Value("Mode", mode)
				+ Value("Choose", choose) + Value("LightThreshold", light) + Value("Orientation", ori) + Value("Sound", "0.5")
				+ Group("GroundName", ground) + Group("WallName", wall) + Group("SlideName", null) + Group("TrampolineName", null)
				+ Group("SandName", null) + Group("RCName", null) + Group("DisplaysName", null) + "</root>");
		}

		/// <summary>
		/// Reads one saved element back as a string. For a group it joins the child values with
		/// commas, so GroundName with three children gives "1,0,1". For a plain element it returns
		/// the value attribute.
		/// </summary>
		string Saved(string element)
		{
			var doc = new XmlDocument();
			doc.Load(RunDataPath);
			XmlNode node = doc.SelectSingleNode("root/" + element);
			// An empty group has no children and no value attribute, so it falls through to
			// GetAttribute, which returns "" when the attribute is missing.
			return node.ChildNodes.Count > 0
				? string.Join(",", node.ChildNodes.Cast<XmlElement>().Select(e => e.GetAttribute("value")))
				: ((XmlElement)node).GetAttribute("value");
		}

		/// <summary>
		/// Each line is one touch in the form "camera x y r". Calling it with no lines empties the
		/// file, which means no touches.
		/// </summary>
		void Touches(params string[] lines) => File.WriteAllLines(m_touchFile, lines);

		/// <summary>Choose=0 with cameras: the manager starts at once behind the licence; two frames load and start the first game scene.</summary>
		AllSceneCtrl Play(string ground, int time = 60, int count = 1, int cameras = 1)
		{
			// Cameras get locations 0 to n-1, each with a usbPath, so every file counts as a
			// camera.
			for (int i = 0; i < cameras; i++) CameraFile(i, "usb-ps3eye-" + i);
			RunData(0, time, count, 0, ground);
			AllSceneCtrl ctrl = StartBehindLicence();
			// One frame loads the first ticked game scene and the next runs its Start.
			Host.Step(2);
			return ctrl;
		}

		/// <summary>
		/// The tolerance is 1e-4. This absorbs float rounding in normalised corners and in volume
		/// steps.
		/// </summary>
		static void Near(float expected, float actual) => Assert.InRange(actual, expected - 1e-4f, expected + 1e-4f);

		[Theory]
		[InlineData(null)]
		[InlineData("ABCD-EFGH-1234")]
		public void Start_RegistrationIsRefusedAndOnlyTheRegisterFormShows(string storedCode)
		{
			// With or without a stored code, the registration result is the same refusal text.
			if (storedCode != null) File.WriteAllText(Path.Combine(Persistent, "SandBoxReg.dat"), storedCode + "\n");
			Runner.Start("Manager");
			Do("frames 1");
			Assert.Equal("genuine dll not found!", Text("RegisterText"));
			Assert.False(Active("UiPanel"));
			Assert.False(Active("SettingPanel"));
			Assert.True(Active("RegisterInputField") && Active("RegisterButton") && Active("RegisterImage") && Active("RegisterText"));
			Assert.False(Active("RegisterErrorImage"));
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Fact]
		public void EnteredCode_IsRefusedAndTheMenuStaysLocked()
		{
			Runner.Start("Manager");
			// Clicking the button before typing anything checks that an empty code shows the error
			// image.
			Do("frames 1", "click RegisterButton");
			Assert.True(Active("RegisterErrorImage")); // an empty code is refused too
			Do("type RegisterInputField ABCD-1234");
			// The typed code is cleared after it is refused, and no registration file is written.
			Assert.Equal("", Find("RegisterInputField").GetComponent<InputField>().text);
			Assert.True(Active("RegisterErrorImage"));
			Assert.False(File.Exists(Path.Combine(Persistent, "SandBoxReg.dat")));

			CameraFile(0, "usb-ps3eye-0");
			// A camera file now exists, so the only thing blocking these buttons is the locked
			// menu. Neither a scene load nor a RunData save may happen.
			Do("toggle UiSelectToggle on", "click UiInputButton", "click AdjustButton", "click TwoDisplayAdjButton",
				"click ThreeDisplayAdjButton", "frames 2");
			Assert.Equal("Manager", Host.ActiveScene);
			Assert.False(File.Exists(RunDataPath));
			Assert.False(Active("UiPanel"));
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Theory]
		[InlineData(1, "UiWallToggle")]
		[InlineData(9, "UiGroundToggle")]
		public void Menu_ShowsTheSavedRunDataAndCountsCamerasWithAUsbPath(int mode, string groupToggle)
		{
			CameraFile(0, "usb-ps3eye-0");
			// Location 3 has an empty usbPath, so it is not counted. That is why CameraCount is 1.
			CameraFile(3, "");
			// GameTime 180 is stored in seconds, and the time field shows it in minutes as "3".
			// Orientation 1 shows as a ticked OrientationToggle.
			RunData(1, 180, 4, mode, light: 120, ori: 1);
			AllSceneCtrl ctrl = StartBehindLicence();
			Assert.Equal(1, ctrl.CameraCount);
			Assert.True(Active("UiPanel"));
			Assert.False(Active("RegisterText") || Active("RegisterInputField") || Active("RegisterButton") || Active("RegisterImage"));
			Assert.Equal("UiTimeInputField: active=True text=\"3\"", Show("UiTimeInputField"));
			Assert.Equal("UiCountInputField: active=True text=\"4\"", Show("UiCountInputField"));
			Assert.True(Find(groupToggle).GetComponent<Toggle>().isOn);
			Assert.Equal(120f, Find("LightThresholdSlider").GetComponent<Slider>().value);
			Assert.Equal("120", Text("LightThresholdText"));
			Assert.True(Find("OrientationToggle").GetComponent<Toggle>().isOn);
			Assert.Equal("Manager", Host.ActiveScene);
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Fact]
		public void SceneList_RowsPerGroupKeepTheirTicksAndSelectAll()
		{
			// The ground marks "0,1,0" build three rows, and only the second row is ticked.
			RunData(1, 60, ground: "0,1,0");
			AllSceneCtrl ctrl = StartBehindLicence();
			Do("frames 1");
			Assert.Equal(new[] { false, true, false }, Rows(ctrl).Select(t => t.isOn));
			Assert.Equal(3, Host.AllObjects().Count(go => go.name == "UiItem(Clone)" && go.transform.parent.name == "UiContent"));
			Assert.Equal(330f, Find("UiContent").GetComponent<RectTransform>().sizeDelta.y, 3);

			// Row 0 is ticked directly before switching groups. This checks that the ground ticks
			// survive the switch to the wall group and back.
			Rows(ctrl)[0].isOn = true;
			Do("toggle UiWallToggle on", "frames 1");
			Assert.False(Find("UiGroundToggle").GetComponent<Toggle>().isOn);
			// The wall group has a single mark from RunData's default "0", so one row replaces the
			// three ground rows.
			Assert.Single(Rows(ctrl));
			Assert.Equal(1, Host.AllObjects().Count(go => go.name == "UiItem(Clone)"));

			Do("toggle UiGroundToggle on", "frames 1");
			// Row 0 keeps the tick set before the switch, and row 1 keeps its saved tick.
			Assert.Equal(new[] { true, true, false }, Rows(ctrl).Select(t => t.isOn));
			Do("toggle UiSelectToggle on");
			Assert.All(Rows(ctrl), t => Assert.True(t.isOn));
			Do("toggle UiSelectToggle off");
			Assert.All(Rows(ctrl), t => Assert.False(t.isOn));
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Fact]
		public void SettingsPanel_ShowsAndHidesAndSetsThresholdAndOrientation()
		{
			AllSceneCtrl ctrl = StartBehindLicence();
			Assert.False(Active("SettingPanel"));
			Do("click ShowSetPanelButton");
			Assert.True(Active("SettingPanel"));
			Do("slider LightThresholdSlider 200");
			Assert.Equal("200", Text("LightThresholdText"));
			Do("toggle OrientationToggle on");
			Assert.Equal(SceneBase.Orientation.PORTRAIT, ctrl.GetPlayerOrientation());
			Do("toggle OrientationToggle off");
			Assert.Equal(SceneBase.Orientation.LANDSCAPE, ctrl.GetPlayerOrientation());
			Do("click ShowSetPanelButton");
			Assert.False(Active("SettingPanel"));
			// The threshold reaches the file only through the save on exit, which is why it is
			// read after clicking UiExitButton.
			Do("click UiExitButton");
			Assert.Equal("200", Saved("LightThreshold"));
		}

		[Theory]
		[InlineData(0, 0.25f, 0.25f)]
		[InlineData(1, 160f / 480f, 120f / 640f)]
		public void StartButton_SavesConfiguresTheCamerasAndLoadsTheFirstTickedScene(int rotate, float x, float y)
		{
			// The corners sit at 160 and 480 on a 640 by 480 image. Without rotation the top-left
			// corner normalises to 160/640 = 0.25 and 120/480 = 0.25. With rotate 1 the divisors
			// swap, giving 160/480 and 120/640.
			CameraFile(0, "usb-ps3eye-0", ",\"tl\":{\"x\":160,\"y\":120},\"tr\":{\"x\":480,\"y\":120},\"bl\":{\"x\":160,\"y\":360},"
				+ "\"br\":{\"x\":480,\"y\":360},\"hFlip\":true,\"gain\":30,\"exposure\":99,\"rotate\":" + rotate);
			AllSceneCtrl ctrl = StartBehindLicence();
			Rows(ctrl)[0].isOn = true;
			Rows(ctrl)[2].isOn = true;
			// A time of 2 minutes is saved as 120 seconds. Ticking rows 0 and 2 saves the ground
			// marks "1,0,1", and Choose is saved as 0.
			Do("type UiTimeInputField 2", "type UiCountInputField 3", "slider LightThresholdSlider 150", "click UiInputButton");
			Assert.Equal(("120", "3", "0", "1,0,1"), (Saved("GameTime"), Saved("GameCount"), Saved("Choose"), Saved("GroundName")));

			PS3EyeDetector detector = Assert.Single(ctrl.m_detectors);
			detector.GetConfig(out Config config);
			Near(x, config.kc.corners[0].x);
			Near(y, config.kc.corners[0].y);
			// The slider value 150 reaches the detector config as its light threshold.
			Assert.Equal((1, 150u, rotate), (config.kc.effective, config.lightThreshold, config.rotate));
			Assert.Equal(ResultCode.SUCCESS, detector.GetCamProperties(out CameraProperty cam));
			// hFlip true arrives as 1, and gain and exposure are passed through unchanged.
			Assert.Equal((1, 30f, 99f), (cam.hFlip, cam.gain, cam.exposure));

			Do("click UiInputButton", "frames 1"); // a second press does nothing
			Assert.Equal("FruitTime", Host.ActiveScene);
			// Exactly one "CreateDetector:" line in the log shows that the second press created no
			// detector.
			Assert.Single(Log.ToString().Split('\n'), l => l.StartsWith("CreateDetector:"));
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Fact] // a camera whose location has no slot (1 of 1), and a second file with that location
		public void StartButton_CameraLocationOutsideTheCountOpensNoDetectorAndRuns()
		{
			CameraFile(1, "usb-ps3eye-0");
			File.WriteAllText(Path.Combine(Persistent, "ps3eye2.json"), "{\"usbPath\":\"usb-ps3eye-1\",\"cameraLocation\":1}");
			// Passing 0 cameras keeps Play from writing ps3eye0.json, so only the two hand-written
			// files exist.
			AllSceneCtrl ctrl = Play("1,0,0", cameras: 0);
			Do("frames 2");
			Assert.Equal("FruitTime", Host.ActiveScene);
			// The array has one slot and it is still null, so no detector was opened, yet the game
			// scene still loaded.
			Assert.Equal(new PS3EyeDetector[1], ctrl.m_detectors);
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Theory]
		[InlineData(false, true)]
		[InlineData(true, false)]
		public void StartButton_WithoutCameraOrTickedSceneLoadsNothing(bool camera, bool tick)
		{
			if (camera) CameraFile(0, "usb-ps3eye-0");
			AllSceneCtrl ctrl = StartBehindLicence();
			if (tick) Do("toggle UiSelectToggle on");
			Do("click UiInputButton", "frames 2");
			Assert.Equal("Manager", Host.ActiveScene);
			// The "MaxCamerCount:0" log line appears exactly when no camera file exists.
			Assert.Equal(!camera, Log.ToString().Contains("MaxCamerCount:0"));
			// In both cases the detectors are never created, so the field stays null.
			Assert.Null(ctrl.m_detectors);
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Fact] // TIME: MM:SS countdown, the switch at zero, key C, F1
		public void TimeMode_CountsDownSwitchesAtZeroSkipsWithCAndF1GoesBack()
		{
			// 62 seconds shows as "01:02". After 60.5 seconds, 1.5 seconds remain and the display
			// reads "00:01". Two more seconds pass zero and switch to the next ticked scene.
			Play("1,1,0", time: 62);
			Assert.Equal("FruitTime", Host.ActiveScene);
			Assert.True(Active("TimeText_Landscape") && Active("TimeImage_Landscape"));
			Assert.False(Active("TimeText_Portrait"));
			Assert.Equal("01:02", Text("TimeText_Landscape"));
			Do("seconds 60.5");
			Assert.Equal("00:01", Text("TimeText_Landscape"));
			Assert.Equal("FruitTime", Host.ActiveScene);
			Do("seconds 2");
			Assert.Equal("FruitCount", Host.ActiveScene);
			Assert.False(Active("TimeText_Landscape")); // COUNT mode shows no countdown

			Do("press C"); // COUNT: skip wraps to the first scene
			Assert.Equal("FruitTime", Host.ActiveScene);
			// On the frame of the switch the time scale is 0, and it is back to 1 one frame later.
			Assert.Equal(0f, Time.timeScale);
			Do("frames 1");
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal("01:02", Text("TimeText_Landscape"));
			Do("press C"); // TIME: skip to the next scene
			Assert.Equal("FruitCount", Host.ActiveScene);

			Do("press F1", "frames 2");
			Assert.Equal("Manager", Host.ActiveScene);
			// Going back saves Choose as 1. The manager then opens on its menu behind the
			// registration form instead of starting a game.
			Assert.Equal("1", Saved("Choose"));
			Assert.Equal("genuine dll not found!", Text("RegisterText"));
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Fact] // NOT: one ticked scene neither counts down nor switches
		public void OneTickedScene_NeverSwitches()
		{
			// With a single ticked scene the cut mode is NOT. The countdown stays hidden, key C
			// reloads nothing, and OnGameEnd never reports an end.
			AllSceneCtrl ctrl = Play("1,0,0", time: 1);
			Assert.False(Active("TimeText_Landscape") || Active("TimeText_Portrait"));
			FruitSceneManager game = Game;
			Do("seconds 2", "press C", "frames 1");
			Assert.Same(game, Game); // not reloaded
			Assert.Equal(1f, Time.timeScale);
			Assert.False(Game.OnGameEnd());
			Assert.Equal(SceneBase.CutMode.NOT, Field<SceneBase.CutMode>(ctrl, "m_cutMode"));
		}

		[Fact] // COUNT and LEVEL
		public void CountAndLevelModes_SwitchOnTheNthStartOnPassAndRestart()
		{
			// With a count of 3, OnGameEnd returns false on the first and second calls and true on
			// the third. The switch happens on the third end.
			Play("0,1,1", count: 3);
			Assert.Equal("FruitCount", Host.ActiveScene);
			Assert.Equal(60f, FruitSetting.GetGameTime());
			Assert.False(Game.OnGameEnd());
			Assert.False(Game.OnGameEnd());
			Do("frames 1");
			Assert.Equal("FruitCount", Host.ActiveScene);
			Assert.True(Game.OnGameEnd());
			Do("frames 2");
			Assert.Equal("FruitLevel", Host.ActiveScene);

			FruitSceneManager level = Game;
			// A restart reloads the same scene as a fresh instance.
			Call(level, "OnGameRestart");
			Do("frames 2");
			Assert.Equal("FruitLevel", Host.ActiveScene);
			Assert.NotSame(level, Game);
			// Passing null with true moves to the next ticked scene. After FruitLevel, which is
			// the last tick, it wraps to FruitCount.
			Call(Game, "OnGamePass", null, true); // the next ticked scene, wrapping
			Do("frames 2");
			Assert.Equal("FruitCount", Host.ActiveScene);
			Assert.False(Game.OnGameEnd()); // the count starts again
			Assert.False(Game.OnGameEnd());
			Assert.True(Game.OnGameEnd());
			Do("frames 2");
			// Passing a scene name with false loads that scene even though FruitWall is not
			// ticked.
			Call(Game, "OnGamePass", "FruitWall", false); // a named scene
			Do("frames 2");
			Assert.Equal("FruitWall", Host.ActiveScene);
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Fact] // camera i of n maps x to (i + x) / n; points outside 0..1 are dropped; the hit sound plays
		public void Touches_ReachTheGameSceneMappedAcrossTheCameras()
		{
			// Camera 0 at x 0.5 maps to 0.5/2 = 0.25, and camera 1 at x 0.5 maps to (1 + 0.5)/2 =
			// 0.75. The touch at x 1.5 is outside 0 to 1, and so is the one at y -0.1, so both are
			// dropped.
			Touches("0 0.5 0.25 3", "1 0.5 0.75 4", "1 1.5 0.5 2", "0 0.2 -0.1 1");
			Play("1,0,0", cameras: 2);
			Do("frames 1");
			var got = Game.InputData.Select(c => (c.x, c.y, c.r)).ToArray();
			Assert.Equal(new[] { (0.25f, 0.25f, 3f), (0.75f, 0.75f, 4f) }, got);
			Assert.True(Game.GetComponentInChildren<AudioSource>().isPlaying);
			Assert.Equal(SceneBase.GameState.PLAY, Game.GamePlayState);
		}

		[Fact] // NOPLAY turns PLAY after m_playTime of touches, PLAY turns NOPLAY after m_noPlayTime without
		public void PlayState_FollowsHowLongTouchesLastOrStayAway()
		{
			CameraFile(0, "usb-ps3eye-0");
			RunData(0, 60, ground: "1,0,0");
			StartBehindLicence();
			Do("frames 1");
			// Setting this before the scene's Start means the shorter play time is the one in use.
			Game.m_playTime = 0.5f; // before the scene's Start
			Touches("0 0.5 0.5 1");
			Do("frames 10");
			// Ten frames are shorter than 0.5 seconds, so the touches have not yet lasted long
			// enough. Twenty frames are enough.
			Assert.Equal(SceneBase.GameState.NOPLAY, Game.GamePlayState);
			Do("frames 10");
			Assert.Equal(SceneBase.GameState.PLAY, Game.GamePlayState);
			Touches();
			// The switch back to NOPLAY comes between 9.5 and 10.5 seconds without touches.
			Do("seconds 9.5");
			Assert.Equal(SceneBase.GameState.PLAY, Game.GamePlayState);
			Do("seconds 1");
			Assert.Equal(SceneBase.GameState.NOPLAY, Game.GamePlayState);
		}

		class PausedAddMode : AddModeManager
		{
			/// <summary>
			/// Sets the pause flag only after base.Init, so the manager is initialised and then
			/// paused.
			/// </summary>
			public override void Init(SceneBase scene) { base.Init(scene); m_pause = true; }
		}

		[Fact] // the score is clamped at 0 and frozen while the add-mode manager is paused
		public void Score_IsClampedAtZeroAndFrozenWhilePaused()
		{
			Play("1,0,0");
			FruitSceneManager game = Game;
			game.AddScore(5);
			// Score is unsigned. Subtracting 8 from 5 leaves 0 rather than wrapping around, and 3
			// − 1 then gives 2.
			game.DeductScore(8);
			Assert.Equal(0u, game.Score);
			game.AddScore(3);
			game.DeductScore(1);
			Assert.Equal(2u, game.Score);

			// A restart gives a fresh scene whose score starts at 0. The paused manager added next
			// keeps AddScore(5) from changing it.
			Call(Controller, "OnLvGameStart", "FruitTime", false); // NOT mode: a restart
			Do("frames 1");
			Game.gameObject.AddComponent<PausedAddMode>();
			Do("frames 1");
			Game.AddScore(5);
			Assert.Equal(0u, Game.Score);
		}

		[Fact]
		public void HoldingUOrD_ChangesTheHitVolumeWhichIsSaved()
		{
			AllSceneCtrl ctrl = Play("1,0,0");
			// The volume starts at the saved 0.5. Ten held frames raise it to 0.6, and thirty
			// frames of D lower it to 0.3. Those numbers fit a step of 0.01 per held frame.
			Do("hold U", "frames 10", "release U");
			Near(0.6f, ctrl.GetSoundVolume());
			Do("hold D", "frames 30", "release D");
			Near(0.3f, ctrl.GetSoundVolume());
			Near(0.3f, Game.GetComponentInChildren<AudioSource>().volume);
			Do("quit");
			// Quitting saves the volume as Sound. The value is parsed with the invariant culture
			// to match how it is written.
			Near(0.3f, float.Parse(Saved("Sound"), CultureInfo.InvariantCulture));
		}

		[Fact]
		public void ExitButton_QuitsAndSavesTheRunData()
		{
			StartBehindLicence();
			Do("slider LightThresholdSlider 77", "toggle OrientationToggle on");
			// Moving the slider or the toggle writes nothing; only the exit writes the file.
			Assert.False(File.Exists(RunDataPath));
			Do("click UiExitButton");
			Assert.True(Host.QuitRequested);
			Assert.Equal(("77", "1"), (Saved("LightThreshold"), Saved("Orientation")));
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Theory]
		[InlineData("AdjustButton", "MainScene")]
		[InlineData("TwoDisplayAdjButton", "TwinProjector")]
		[InlineData("ThreeDisplayAdjButton", "TriProjector")]
		public void AdjustButtons_SaveTheRunDataAndLoadTheirScene(string button, string scene)
		{
			StartBehindLicence();
			// Each adjust button saves first, so GameTime is 2 × 60 = 120 and Choose is 0, and
			// then it loads its scene.
			Do("type UiTimeInputField 2", "click " + button, "frames 2");
			Assert.Equal(scene, Host.ActiveScene);
			Assert.Equal(("120", "0"), (Saved("GameTime"), Saved("Choose")));
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Fact]
		public void SettingComplete_SavesAndStartsTheManagerAfreshWhichReadsTheRunDataBack()
		{
			AllSceneCtrl first = StartBehindLicence();
			Do("toggle UiWallToggle on", "toggle UiSelectToggle on", "type UiTimeInputField 4", "type UiCountInputField 5",
				"slider LightThresholdSlider 99", "toggle OrientationToggle on", "click UiInputButton"); // no camera: saved, nothing loads
			first.SetSoundVolume(0.25f);
			first.OnSettingComplete();
			Do("frames 3");
			Assert.Equal("Manager", Host.ActiveScene);
			// Unity's overloaded equality makes a destroyed component compare as false. The old
			// controller is gone after the Manager scene was loaded again.
			Assert.False(first);
			Assert.Equal("genuine dll not found!", Text("RegisterText"));
			Assert.Equal("0.25", Saved("Sound"));

			AllSceneCtrl second = Controller;
			// VerifySuccess is called through reflection so the new controller opens its menu.
			// This lets the reloaded values be read from the UI.
			Call(second, "VerifySuccess");
			Assert.Equal(("4", "5"), (Find("UiTimeInputField").GetComponent<InputField>().text, Find("UiCountInputField").GetComponent<InputField>().text));
			Assert.True(Find("UiWallToggle").GetComponent<Toggle>().isOn);
			// Only the wall group was ticked, and its single row keeps the tick.
			Assert.True(Assert.Single(Rows(second)).isOn);
			Assert.Equal("99", Text("LightThresholdText"));
			Assert.True(Find("OrientationToggle").GetComponent<Toggle>().isOn);
			Assert.Equal(0.25f, second.GetSoundVolume());
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Fact]
		public void GameScene_StartUpConfiguresTheDetectorsModeOrientationAndOutputSize()
		{
			File.WriteAllText(Path.Combine(Persistent, "projectors2.json"), "{\"offset\":64}");
			CameraFile(0, "usb-ps3eye-0");
			RunData(0, 60, ground: "1,1,0", ori: 1); // the saved orientation (portrait) wins over the scene's own
			AllSceneCtrl ctrl = StartBehindLicence();
			Do("frames 1");
			// The scene manager is changed in the gap between the scene loading and its Start.
			// This way Start reads the detect flag, radius and orientation set here.
			FruitSceneManager game = Game; // the scene is loaded; its Start runs next frame
			game.m_DetectFlag = DETECT_FLAG.DETECTION_LIGHT_ENVELOPE;
			game.m_radius = 7;
			game.m_orient = SceneBase.Orientation.LANDSCAPE;
			Do("frames 1");
			ctrl.m_detectors[0].GetConfig(out Config config);
			Assert.Equal((0x21u, 7u, 10u), (config.detectionType, config.lightRadius, config.occlusionRadius));
			Assert.True(Active("TimeText_Portrait") && Active("TimeImage_Portrait"));
			Assert.False(Active("TimeText_Landscape"));
			// The two-projector offset of 64 narrows the output width to 2048 − 64 = 1984, with a
			// height of 768.
			Assert.Equal(new Vector2(2048 - 64, 768), game.OutputSize);
			Assert.False(Find("QuadLeft/QuadMark").activeSelf);
			Assert.Equal(0, Host.ExceptionCount);
		}
	}
}
