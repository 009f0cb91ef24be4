// The host's builders for the projector blending scenes TwinProjector (two projectors) and TriProjector (three),
// and the projector rig (QuadFull with Main, blend cameras, quads, warp cameras) that the game scenes render into.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static class ProjectorScenes
	{
		/// <summary>Strip size in pixels: rtFull is StripWidth x cnt by StripHeight.</summary>
		public const int StripWidth = 1024, StripHeight = 768;
		/// <summary>The quads and warp cameras stand apart from QuadFull, one every QuadSpacing along x.</summary>
		public const float QuadY = -2000f, QuadZ = 10f, QuadSpacing = 3000f, CameraZ = -10f;

		/// <summary>Projector sides in Main's array order (left to right).</summary>
		public static string[] Sides(int cnt) => cnt == 3 ? new[] { "Left", "Center", "Right" } : new[] { "Left", "Right" };

		/// <summary>Where quad i stands; its warp camera stands at z CameraZ in front of it.</summary>
		public static Vector3 QuadPosition(int i, int cnt) => new Vector3((i - (cnt - 1) / 2f) * QuadSpacing, QuadY, QuadZ);

		/// <summary>
		/// The projector rig: "QuadFull" (Main with cnt, rtFull, the camera/quad arrays and background colours) showing
		/// rtFull; BlendCamera{Side} (orthographic, capturing QuadFull's strips); Quad{Side} (box collider, a QuadMark
		/// child); WarpCamera{Side} (orthographic, looking at its quad, on display i). The caller renders its content
		/// into main.rtFull (a "Main Camera" whose targetTexture is rtFull).
		/// </summary>
		public static Main BuildRig(int cnt)
		{
			var rtFull = new RenderTexture(StripWidth * cnt, StripHeight, 24, RenderTextureFormat.ARGB32) { name = "rtFull" };
			var full = new GameObject("QuadFull", typeof(MeshRenderer));
			full.GetComponent<Renderer>().material = new Material(Shader.Find("Unlit/Texture")) { mainTexture = rtFull };
			Main main = full.AddComponent<Main>();
			main.cnt = cnt;
			main.rtFull = rtFull;
			main.blendCam = new GameObject[cnt];
			main.quad = new GameObject[cnt];
			main.warpCam = new GameObject[cnt];
			main.bkgrdColors = new[] { Color.red, Color.green, Color.blue };
			string[] sides = Sides(cnt);
			for (int i = 0; i < cnt; i++)
			{
				// Main.Start moves each blend camera over its strip of QuadFull and sizes both cameras.
				main.blendCam[i] = MakeCamera("BlendCamera" + sides[i], new Vector3(0f, 0f, CameraZ));

				Vector3 at = QuadPosition(i, cnt);
				GameObject quad = new GameObject("Quad" + sides[i], typeof(MeshRenderer), typeof(BoxCollider));
				quad.transform.position = at;
				quad.transform.localScale = new Vector3(StripWidth * 0.9f, StripHeight * 0.9f, 1f);
				GameObject mark = Scenes.Child(quad, "QuadMark", typeof(MeshRenderer));
				mark.transform.localPosition = new Vector3(0f, 0f, -0.1f);
				mark.transform.localScale = new Vector3(0.02f, 0.02f, 1f);
				main.quad[i] = quad;

				main.warpCam[i] = MakeCamera("WarpCamera" + sides[i], new Vector3(at.x, at.y, CameraZ));
				main.warpCam[i].GetComponent<Camera>().targetDisplay = i;
			}
			return main;
		}

		static GameObject MakeCamera(string name, Vector3 position)
		{
			var go = new GameObject(name, typeof(Camera));
			go.transform.position = position;
			go.GetComponent<Camera>().orthographic = true;
			return go;
		}

		public static void Register()
		{
			Host.RegisterScene("TwinProjector", () => Build(2));
			Host.RegisterScene("TriProjector", () => Build(3));
		}

		/// <summary>The curve editors (AdjustCurve.CurveType order) and the sampler each one feeds.</summary>
		static readonly System.Type[] s_samplers = { typeof(BlendCurveR), typeof(BlendCurveG), typeof(BlendCurveB), typeof(BrightnessCurve), typeof(BrightnessFactorCurve) };

		/// <summary>Where the curve editors stand: at z 0 in front of QuadLeft, as WarpCameraLeft sees them.</summary>
		public static Vector3 CurveOrigin(int curve, int cnt) =>
			new Vector3(QuadPosition(0, cnt).x - 450f + (curve % 3) * 315f, QuadY + (curve < 3 ? 60f : -320f), 0f);

		public const string HelpText =
			"1/2/3 projector  W/S/A/D move  T/G turn  R/F scale  Y/H brightness  (LeftShift repeats)\n" +
			"drag on the left image: blend width  click a curve point, drag or arrows: curve  P: copy R to G and B\n" +
			"Space background colours  J swap displays  Return background  Backspace this text  Esc back";

		static void Build(int cnt)
		{
			Main main = BuildRig(cnt);

			// The content camera renders into rtFull, one world unit a pixel; AdjustCurve turns mouse drags into moves with it.
			GameObject cam = MakeCamera("Main Camera", new Vector3(0f, 3000f, CameraZ));
			cam.GetComponent<Camera>().targetTexture = main.rtFull;
			cam.GetComponent<Camera>().orthographicSize = StripHeight / 2f;

			var canvas = new GameObject("Game Canvas", typeof(RectTransform));
			Scenes.Child(canvas, "Text", typeof(RectTransform), typeof(Text)).GetComponent<Text>().text = HelpText;
			var sprites = new Sprite[3];
			for (int i = 0; i < sprites.Length; i++) sprites[i] = new Sprite { name = "Background" + (i + 1) };
			Scenes.Child(canvas, "Image", typeof(RectTransform), typeof(Image)).GetComponent<Image>().sprite = sprites[0];

			var controls = new GameObject("ProjectorControls", typeof(AdjustWhich), typeof(AdjustWarpSettings),
				typeof(AdjustBlendBrightness), typeof(AdjustBlendOffset), typeof(ToggleBackgroundColor), typeof(SwitchDisplay),
				typeof(ShowHideText), typeof(ChangeBkgrd), typeof(ActivateMultiDisplay), typeof(HideQuadMark), typeof(AdjustQuit));
			controls.GetComponent<ChangeBkgrd>().sprites = sprites;

			for (int c = 0; c < s_samplers.Length; c++) BuildCurve((AdjustCurve.CurveType)c, s_samplers[c], CurveOrigin(c, cnt));
		}

		/// <summary>Point and handle sizes in world units; a handle sits one point-size from its point (local (+-1, ..)).</summary>
		const float PointSize = 8f, HandleSize = 0.5f;

		/// <summary>
		/// One curve editor: CalcCurve, AdjustCurve, its sampler and DrawCurve on a LineRenderer root; frame corners
		/// TL, TR, BR, BL (LineRenderers) over 0..255; six points (Point1..Point6, box colliders) each with its handles
		/// L and R; adjustPoints in the settings' order L, point, R. The points start where a first run puts them.
		/// </summary>
		static void BuildCurve(AdjustCurve.CurveType type, System.Type sampler, Vector3 origin)
		{
			bool brightness = type == AdjustCurve.CurveType.BrightnessCurve || type == AdjustCurve.CurveType.BrightnessFactorCurve;
			var root = new GameObject(type.ToString(), typeof(AdjustCurve), typeof(CalcCurve), sampler, typeof(DrawCurve), typeof(LineRenderer));
			root.transform.position = origin;
			string[] corners = { "TL", "TR", "BR", "BL" };
			for (int k = 0; k < 4; k++)
				Scenes.Child(root, corners[k], typeof(LineRenderer)).transform.localPosition = new Vector3(k == 0 || k == 3 ? 0f : 255f, k < 2 ? 255f : 0f, 0f);

			var adjust = root.GetComponent<AdjustCurve>();
			adjust.thisCurve = type;
			adjust.adjustPoints = new GameObject[18];
			var calc = root.GetComponent<CalcCurve>();
			calc.controlPoints = new System.Collections.Generic.List<ControlPoint>();
			for (int p = 0; p < 6; p++)
			{
				GameObject point = Scenes.Child(root, "Point" + (p + 1), typeof(MeshRenderer), typeof(BoxCollider));
				point.transform.localPosition = new Vector3(51f * p, brightness ? 127f : 51f * p, 0f);
				point.transform.localScale = Vector3.one * PointSize;
				var cp = new ControlPoint { obj = point };
				for (int side = -1; side <= 1; side += 2)
				{
					GameObject handle = Scenes.Child(point, side < 0 ? "L" : "R", typeof(MeshRenderer), typeof(BoxCollider));
					handle.transform.localPosition = new Vector3(side, brightness ? 0f : side, 0f);
					handle.transform.localScale = Vector3.one * HandleSize;
					adjust.adjustPoints[3 * p + 1 + side] = handle;
					if (side < 0) cp.handl = handle; else cp.handr = handle;
				}
				adjust.adjustPoints[3 * p + 1] = point;
				calc.controlPoints.Add(cp);
			}
		}
	}
}
