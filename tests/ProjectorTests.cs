// Jobs 21-26: the projector blending scenes TwinProjector and TriProjector, and the rules they rest on.
using System.Globalization;
using System.IO;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Drives the two- and three-projector blending scenes in the test host. Mouse drags are aimed
	/// through the left warp camera, so screen points match what the left projector shows.
	/// </summary>
	public class ProjectorTests : SceneTest
	{
		static Main Main => GameObject.Find("QuadFull").GetComponent<Main>();
		/// <summary>
		/// Reads the settings object held statically by Main, so it always reflects the scene that
		/// is currently loaded.
		/// </summary>
		static Main.Settings S => Main.settingsInstance;
		static Camera Cam(string name) => GameObject.Find(name).GetComponent<Camera>();
		static GameObject Curve(string name) => GameObject.Find(name);
		/// <summary>Adjust point i (L, point, R per control point) of a curve editor.</summary>
		static GameObject Handle(string curve, int i) => Curve(curve).GetComponent<AdjustCurve>().adjustPoints[i];

		/// <summary>The scene loaded directly (its own scripts need no manager); two frames run its Start and Update.</summary>
		void Load(string scene)
		{
			Host.LoadScene(scene);
			// Loading the scene directly skips the Manager. Two frames run Start and the first
			// Update.
			Host.Step(2);
		}

		/// <summary>
		/// Formats with the invariant culture so the decimal separator in the mouse commands is
		/// always a point.
		/// </summary>
		static string N(float v) => v.ToString(CultureInfo.InvariantCulture);

		/// <summary>Where an object shows on the left projector's output (the screen WarpCameraLeft draws).</summary>
		static Vector3 OnLeft(GameObject go) => Cam("WarpCameraLeft").WorldToScreenPoint(go.transform.position);

		/// <summary>Presses the left button at a screen point, drags by (dx, dy) pixels and lets go.</summary>
		void Drag(Vector3 at, float dx, float dy)
		{
			// Each move is separated from the next by a frame so the scene sees the press, the
			// movement and the release in separate updates.
			Do("mouse " + N(at.x) + " " + N(at.y), "mousedown 0", "frames 1",
				"mouse " + N(at.x + dx) + " " + N(at.y + dy), "frames 1", "mouseup 0", "frames 1");
		}

		/// <summary>
		/// A zero-length drag acts as a plain click on the object.
		/// </summary>
		void Click(GameObject go) => Drag(OnLeft(go), 0, 0);

		static void Near(float expected, float actual, float within = 1e-3f) => Assert.InRange(actual, expected - within, expected + within);
		/// <summary>
		/// Compares both components of a point against the expected x and y with the default 1e-3
		/// tolerance.
		/// </summary>
		static void Near(float x, float y, Vector2 actual) { Near(x, actual.x); Near(y, actual.y); }

		[Fact]
		public void Split_StripsCamerasAndQuadsFollowTheSettings()
		{
			Load("TriProjector");
			Main m = Main;
			// Three 1024-pixel strips give a full quad 3072 wide.
			Assert.Equal(new Vector3(3072, 768, 0), GameObject.Find("QuadFull").transform.localScale);
			for (int i = 0; i < 3; i++)
			{
				RenderTexture strip = m.blendCam[i].GetComponent<Camera>().targetTexture;
				Assert.Equal((1024, 768), (strip.width, strip.height));
				Assert.Same(strip, m.quad[i].GetComponent<Renderer>().material.mainTexture);
				// The blend cameras are spaced 1024 apart and centred on the middle strip, at
				// −1024, 0 and 1024.
				Assert.Equal(-1024 + 1024 * i, m.blendCam[i].transform.position.x);
				Assert.Equal(384f, m.warpCam[i].GetComponent<Camera>().orthographicSize);
				Assert.Equal(Color.black, m.warpCam[i].GetComponent<Camera>().backgroundColor);
			}
			S.x[2] = 5; S.y[2] = -3; S.angle[2] = 90f; S.scale[2] = 0.5f;
			Do("frames 1");
			Vector3 home = ProjectorScenes.QuadPosition(2, 3);
			Assert.Equal(new Vector3(home.x + 5, home.y - 3, ProjectorScenes.CameraZ), m.warpCam[2].transform.position);
			Near(90f, m.warpCam[2].transform.rotation.eulerAngles.z);
			// A scale of 0.5 halves the 1024 by 768 strip to 512 by 384. The other quads keep the
			// default 0.9.
			Assert.Equal(new Vector3(512, 384, 1), m.quad[2].transform.localScale);
			Assert.Equal(new Vector3(1024 * 0.9f, 768 * 0.9f, 1), m.quad[1].transform.localScale);

			// Space switches the warp cameras to their identifying colours, and a second press
			// returns them to black.
			Do("press Space", "frames 1");
			for (int i = 0; i < 3; i++) Assert.Equal(m.bkgrdColors[i], m.warpCam[i].GetComponent<Camera>().backgroundColor);
			Do("press Space", "frames 1");
			Assert.Equal(Color.black, m.warpCam[0].GetComponent<Camera>().backgroundColor);
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Fact] // reached from the manager, Esc goes back
		public void Keys_AdjustTheChosenProjectorAndEscReturnsToTheManager()
		{
			StartBehindLicence();
			Do("click TwoDisplayAdjButton", "frames 2");
			Assert.Equal("TwinProjector", Host.ActiveScene);

			// Alpha2 selects projector index 1. W twice brings y to −2, and A raises x to 1. T
			// lowers the angle by 0.01 and R lowers the scale by 0.0001 from 0.9. Y lowers the
			// brightness and H raises it by 0.01 each, so 1 − 0.01 + 0.02 = 1.01.
			Do("press Alpha2", "press W", "press W", "press A", "press T", "press R", "press Y", "press H", "press H");
			Assert.Equal(1, Main.adjustWhich);
			Assert.Equal(new[] { 0, -2 }, S.y);
			Assert.Equal(new[] { 0, 1 }, S.x);
			Near(-0.01f, S.angle[1]);
			Near(0.8999f, S.scale[1], 1e-6f);
			Near(1.01f, S.brightness[1]);
			// For projector 0, S, D, G and F are the opposites of W, A, T and R.
			Do("press Alpha1", "press S", "press D", "press G", "press F");
			Assert.Equal((1, -1), (S.y[0], S.x[0]));
			Near(0.01f, S.angle[0]);
			Near(0.9001f, S.scale[0], 1e-6f);
			// LeftShift held repeats each frame.
			Do("hold LeftShift", "hold Y", "frames 3", "release Y", "release LeftShift");
			// Three repeated steps of Y take brightness[0] from 1 to 0.97.
			Near(0.97f, S.brightness[0]);

			// Backspace toggles the help text, and the show command logs its state each time.
			Do("press Backspace", "show Game Canvas/Text");
			Assert.Contains("Game Canvas/Text: active=False", Log.ToString());
			Do("press Backspace", "show Game Canvas/Text");
			Assert.Contains("Game Canvas/Text: active=True", Log.ToString());
			Image image = Find("Game Canvas/Image").GetComponent<Image>();
			Sprite[] sprites = Find("ProjectorControls").GetComponent<ChangeBkgrd>().sprites;
			Do("press Return");
			Assert.Same(sprites[1], image.sprite);
			// Return cycles through the background sprites and wraps back to the first.
			Do("press Return", "press Return");
			Assert.Same(sprites[0], image.sprite);

			Do("press Escape", "frames 3");
			Assert.Equal("Manager", Host.ActiveScene);
			// Leaving with Escape saves the settings, so the y of −2 set above is in the file.
			using (var saved = System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(Persistent, "projectors2.json"))))
				Assert.Equal(-2, saved.RootElement.GetProperty("y")[1].GetInt32());
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Fact]
		public void BlendOffsetDrag_OnTheLeftImageWidensTheBlend()
		{
			Load("TwinProjector");
			Vector3 centre = OnLeft(GameObject.Find("QuadLeft"));
			Drag(centre, 40, 25);
			// Only the horizontal part of the drag counts. The left blend camera moves in by half
			// of it: −512 + 20.
			Assert.Equal(40, S.offset);
			Assert.Equal(-512 + 20, Main.blendCam[0].transform.position.x);
			// A press that starts on a curve point, or beside the left image, drags no offset.
			Drag(OnLeft(Handle("BlendCurveR", 7)), 30, 0);
			// Neither drag changes the offset. The first starts on a curve point, and the second
			// starts at a point outside the left image.
			Drag(new Vector3(10, 10, 0), 30, 0);
			Assert.Equal(40, S.offset);
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Fact]
		public void CurveEditing_ClickSelectsArrowsAndDragsMoveAndTheCurvesAreSampled()
		{
			Load("TwinProjector");
			GameObject point = Handle("BlendCurveR", 7);
			Click(point);
			// The clicked point turns black, and other handles of the curve show yellow or blue.
			Assert.Equal(Color.black, point.GetComponent<Renderer>().material.color);
			Assert.Equal(Color.yellow, Handle("BlendCurveR", 4).GetComponent<Renderer>().material.color);
			Assert.Equal(Color.blue, Handle("BlendCurveR", 6).GetComponent<Renderer>().material.color);
			Do("press UpArrow", "press RightArrow");
			// Each arrow press moves a point by 0.1, so 102 becomes 102.1 in both x and y.
			Near(102.1f, 102.1f, S.adjustPtsR[7]);
			// A drag moves it one curve unit a pixel; blend end points stay put, by key or drag.
			Drag(OnLeft(point), 10, -20);
			// The drag of (10, −20) pixels adds exactly that in curve units: 102.1 + 10 = 112.1
			// and 102.1 − 20 = 82.1.
			Near(112.1f, 82.1f, S.adjustPtsR[7]);
			Click(Handle("BlendCurveR", 16));
			Do("press UpArrow");
			Drag(OnLeft(Handle("BlendCurveR", 16)), -10, -10);
			// Handle 16 is a blend end point. Neither the key press nor the drag moves it away
			// from (255, 255).
			Assert.Equal(new Vector2(255, 255), S.adjustPtsR[16]);
			// Handles step by 0.01; brightness end points move only up and down.
			Click(Handle("BrightnessCurve", 5));
			Do("press UpArrow");
			Near(0.01f, S.brightnessAdjustPts[5].y);
			Drag(OnLeft(Handle("BrightnessCurve", 1)), 30, 20);
			Do("press DownArrow");
			Assert.Equal(0f, S.brightnessAdjustPts[1].x);
			// The drag moves only y: 127 + 20 = 147. The down arrow then takes 0.1 off, giving
			// 146.9, and x stays at 0.
			Near(146.9f, S.brightnessAdjustPts[1].y);

			// The samplers: blend curves over the offset, the brightness curve across all 256.
			Drag(OnLeft(GameObject.Find("QuadLeft")), 4, 0);
			Assert.Equal(4, S.offset);
			Assert.Equal(0f, S.curvePtsR[0].x);
			Near(255f, S.curvePtsR[3].x);
			Assert.Equal(Vector2.zero, S.curvePtsR[4]);
			Near(255f, S.curvePtsG[3].y);
			Near(127f, S.brightnessFactorCurvePts[1].y);
			Assert.InRange(S.brightnessCurvePts[255].x, 254.5f, 255.5f);
			Assert.InRange(S.brightnessCurvePts[0].y, 146f, 147f);

			GameObject root = Curve("BlendCurveR");
			Vector2[] samples = root.GetComponent<CalcCurve>().curvePoints;
			// Five segments of 513 samples each. Segment k starts at control point k, which is
			// handle 3k + 1, so handle 7 starts sample 2 × 513 and its x is 112.1.
			Assert.Equal(5 * 513, samples.Length);
			Near(112.1f, samples[2 * 513].x);
			LineRenderer line = root.GetComponent<LineRenderer>();
			Assert.Equal(samples.Length, line.positionCount);
			// The line renderer draws the samples in world space, transformed by the curve's root.
			Assert.Equal(root.transform.TransformPoint(samples[700]), line.GetPosition(700));
			LineRenderer top = root.transform.Find("TL").GetComponent<LineRenderer>();
			Assert.Equal(root.transform.Find("TR").position, top.GetPosition(1));
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Fact]
		public void SettingsFile_SavedOnUnloadAndReadOnTheNextLoad()
		{
			Load("TwinProjector");
			// For projector 1, S raises y to 1 and G raises the angle to 0.01.
			Do("press Alpha2", "press S", "press G");
			Drag(OnLeft(GameObject.Find("QuadLeft")), 12, 0);
			// Loading another scene unloads TwinProjector, which writes projectors2.json.
			// TriProjector writes no file of its own on load.
			Load("TriProjector");
			string saved = File.ReadAllText(Path.Combine(Persistent, "projectors2.json"));
			Assert.Contains("\"offset\": 12", saved);
			Assert.False(File.Exists(Path.Combine(Persistent, "projectors3.json")));
			Assert.Equal(3, S.x.Length);

			Load("TwinProjector");
			Assert.Equal(12, S.offset);
			Assert.Equal(new[] { 0, 1 }, S.y);
			Near(0.01f, S.angle[1]);
			// Untouched settings read back as their defaults, such as (51, 51) for this blend
			// point.
			Assert.Equal(new Vector2(51, 51), S.adjustPtsB[4]);
			// The saved y of 1 places the right warp camera one unit above the quad row.
			Assert.Equal(ProjectorScenes.QuadY + 1, Cam("WarpCameraRight").transform.position.y);
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Fact]
		public void Displays_ActivatedAndQuadMarksHiddenOutsideTheProjectorScenes()
		{
			// With three displays reported, the three-projector scene activates each of them.
			Host.DisplayCount = 3;
			Load("TriProjector");
			Assert.All(Display.displays, d => Assert.True(d.active));
			foreach (string side in ProjectorScenes.Sides(3)) Assert.Contains("active=True", Show("Quad" + side + "/QuadMark"));

			// The probe scene builds a projector rig outside the projector scenes. HideQuadMark
			// there hides only the QuadMark children, and the quads stay active.
			Host.RegisterScene("RigProbe", () => { ProjectorScenes.BuildRig(2); new GameObject("Marks", typeof(HideQuadMark)); });
			Load("RigProbe");
			Assert.Contains("active=False", Show("QuadLeft/QuadMark"));
			Assert.Contains("active=False", Show("QuadRight/QuadMark"));
			Assert.Contains("active=True", Show("QuadLeft"));
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Fact] // rule: the offset stays even and within 0..256
		public void BlendOffset_KeptEvenAndWithin0To256()
		{
			Load("TwinProjector");
			Vector3 centre = OnLeft(GameObject.Find("QuadLeft"));
			// Dragging 3 pixels gives an offset of 4, because odd values go to the next even
			// number. Dragging −9 from 4 would give −5, which is clamped to 0.
			Drag(centre, 3, 0);
			Assert.Equal(4, S.offset);
			Drag(centre, -9, 0);
			Assert.Equal(0, S.offset);
			Do("mouse " + N(centre.x) + " " + N(centre.y), "mousedown 0", "frames 1");
			// Three frames of 100 pixels each drag 300 to the right, and the offset stops at 256.
			for (int i = 1; i <= 3; i++) Do("mouse " + N(centre.x + 100 * i) + " " + N(centre.y), "frames 1");
			Do("mouseup 0", "frames 1");
			Assert.Equal(256, S.offset);
		}

		[Theory] // rule: two projectors move half the offset each, three move the outer two by all of it
		[InlineData(2, new[] { -512 + 3, 512 - 3 })]
		[InlineData(3, new[] { -1024 + 6, 0, 1024 - 6 })]
		public void BlendCameras_MoveInwardByTheOffset(int cnt, int[] expectedX)
		{
			// An offset of 6 moves both cameras in by 3 with two projectors. With three, only the
			// outer two move, each by the full 6.
			Load(cnt == 2 ? "TwinProjector" : "TriProjector");
			Drag(OnLeft(GameObject.Find("QuadLeft")), 6, 0);
			for (int i = 0; i < cnt; i++) Assert.Equal(expectedX[i], Main.blendCam[i].transform.position.x);
		}

		[Fact] // rule: key 3 and J only with three projectors
		public void ThirdProjectorKeys_OnlyWithThree()
		{
			Load("TwinProjector");
			Do("press Alpha3", "press J");
			Assert.Equal(0, Main.adjustWhich);
			// With two projectors, Alpha3 and J are ignored. The selection stays at 0 and the
			// displays stay 0 and 1.
			Assert.Equal((0, 1), (Cam("WarpCameraLeft").targetDisplay, Cam("WarpCameraRight").targetDisplay));
			Do("press Alpha2");
			Assert.Equal(1, Main.adjustWhich);

			Load("TriProjector");
			Do("press Alpha3");
			Assert.Equal(2, Main.adjustWhich);
			Do("press J");
			// With three projectors, J reassigns the displays to 2, 0 and 1, and a second press
			// restores 0, 1 and 2.
			Assert.Equal((2, 0, 1), (Cam("WarpCameraLeft").targetDisplay, Cam("WarpCameraCenter").targetDisplay, Cam("WarpCameraRight").targetDisplay));
			Do("press J");
			Assert.Equal((0, 1, 2), (Cam("WarpCameraLeft").targetDisplay, Cam("WarpCameraCenter").targetDisplay, Cam("WarpCameraRight").targetDisplay));
			Assert.Equal(0, Host.ExceptionCount);
		}

		[Fact] // rule: an L handle mirrors its R partner; R edits carry to G and B only while all three match; P copies
		public void CurveHandles_MirrorAndRedCarriesWhileInSync()
		{
			Load("TwinProjector");
			// Dragging the L handle 9 moves it to (−2, −0.5). Its R partner 11 mirrors it to (2,
			// 0.5), and because all three colours matched, G and B follow.
			Drag(OnLeft(Handle("BlendCurveR", 9)), -8, 4);
			Near(-2, -0.5f, S.adjustPtsR[9]);
			Near(2, 0.5f, S.adjustPtsR[11]);
			Assert.Equal(S.adjustPtsR[11], S.adjustPtsG[11]);
			Assert.Equal(S.adjustPtsR[9], S.adjustPtsB[9]);

			Click(Handle("BlendCurveG", 13));
			// Raising G's point 13 by 0.1 breaks the match. The later lowering of R to 203.9
			// therefore leaves B at 204.
			Do("press UpArrow");
			Click(Handle("BlendCurveR", 13));
			Do("press DownArrow");
			Near(204.1f, S.adjustPtsG[13].y);
			Near(203.9f, S.adjustPtsR[13].y);
			Near(204f, S.adjustPtsB[13].y);
			// P copies the R point onto G and B.
			Do("press P");
			Assert.Equal(S.adjustPtsR[13], S.adjustPtsG[13]);
			Assert.Equal(S.adjustPtsR[13], S.adjustPtsB[13]);
		}

		[Fact] // rule: first run defaults, saved on quit and read back
		public void SettingsFile_FirstRunDefaultsSavedOnQuit()
		{
			Load("TriProjector");
			// On first run, with no projectors3.json, each scale is 0.9 and each brightness is 1.
			// Brightness handle 1 starts at (0, 127).
			Assert.Equal(new[] { 0.9f, 0.9f, 0.9f }, S.scale);
			Assert.Equal(new[] { 1f, 1f, 1f }, S.brightness);
			Assert.Equal(new Vector2(0, 127), S.brightnessAdjustPts[1]);
			// Quitting is what writes projectors3.json here, since the scene was never unloaded.
			Do("press Alpha3", "press H", "quit");
			string saved = File.ReadAllText(Path.Combine(Persistent, "projectors3.json"));
			Assert.Contains("0.9", saved);

			// Resetting the host and registering the scenes again imitates a new run, so the next
			// load reads the saved file.
			Host.Reset();
			Scenes.RegisterAll();
			Load("TriProjector");
			Assert.Equal(new[] { 0.9f, 0.9f, 0.9f }, S.scale);
			Near(1.01f, S.brightness[2]);
			// Points that were not edited come back as their saved defaults, such as (204, 204).
			Assert.Equal(new Vector2(204, 204), S.adjustPtsR[13]);
		}
	}
}
