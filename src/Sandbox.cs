/*
 * Turns each sensor frame into an oriented height texture and passes it to a map module, together
 * with the mouse position converted to pixel coordinates. Update waits out a start delay, then
 * reads a frame from the Kinect depth component or from the selected PS3Eye camera, and mirrors or
 * rotates it with OpenCV. It then allocates render textures sized to that frame the first time
 * they are needed. Every 0.3 seconds it refreshes source, sourceRt and the resized scaledSourceRt,
 * which the module reads every frame. CleanUp releases the module and the textures, and a rotation
 * change rebuilds them at the new size.
 */
using UnityEngine;
using UnityEngine.UI;
using OpenCVForUnity;
using System;

/// <summary>
/// Looks up MainCanvas, Main Camera, OutputView, OutputViewTL, OutputViewBR, OutputCamera and
/// SmoothView by name, and needs child objects SphereTL, SphereTR, SphereBL and SphereBR; if any of
/// them is missing, Start throws.
/// </summary>
public class Sandbox : MonoBehaviour
{
	private DepthDocument objDepthDocument;
	private PS3EyeDocument objPS3EyeDocument;

	private GameObject objOutputView;

	private GameObject objTL;
	private GameObject objBR;

	private GameObject sphereTL;
	private GameObject sphereTR;
	private GameObject sphereBL;
	private GameObject sphereBR;

	/// <summary>
	/// Reused copy of the Kinect frame, allocated at the size of the first frame; each later
	/// frame's raw bytes are loaded straight into it, so frames must keep that size and the RGBA32
	/// layout.
	/// </summary>
	private Texture2D depthTemp;
	private Texture2D depthTempH; // 0, 2
	private Texture2D depthTempV; // 1, 3

	private Texture2D source;
	private Texture2D temp;

	private RenderTexture sourceRt;
	private RenderTexture tempRt;
	private RenderTexture scaledSourceRt;
	private RenderTexture scaledTempOutputRt;

	/// <summary>
	/// Six work buffers at full frame size, created along with the other views when initViews is
	/// set and destroyed on a rotation change and in CleanUp.
	/// </summary>
	private RenderTexture[] buffersRt = new RenderTexture[6];
	private int initBufIdx = 0;
	/// <summary>
	/// Rotation of the selected PS3Eye camera as seen on the previous frame; starting at -1 makes
	/// the first PS3Eye frame take the rebuild branch.
	/// </summary>
	private int lastRotate = -1;
	private RenderTexture prevRt;

	private UIMain mainSettings;
	private UIKinect kinectSettings;
	private UIPS3Eye ps3eyeSettings;

	private Vector3 outputCameraOriginPos;
	private float updateTimer = 0;
	/// <summary>
	/// While true, the next processed frame allocates all the full-size and scaled textures from
	/// the current output size; it is cleared once they exist.
	/// </summary>
	private bool initViews = true;

	private DefaultModule defaultModule;
	private GameObject objSmoothView;

	/// <summary>
	/// Map mode the current defaultModule was built for; -1 means none, which makes the mode switch
	/// build a new module.
	/// </summary>
	private int lastMapMode = -1;
	/// <summary>
	/// Seconds to wait before Update starts processing, counted down by frame time.
	/// </summary>
	private float startDelay = 3f;

    /// <summary>
    /// Returns the wait that remains; it reaches zero or below once processing has started.
    /// </summary>
    public float GetStartDelay() {
        return this.startDelay;
    }

	// Use this for initialization
	void Start()
	{
		this.mainSettings = GameObject.Find("MainCanvas").GetComponent<UIMain>();
		this.kinectSettings = GameObject.Find("MainCanvas").GetComponent<UIKinect>();
		this.ps3eyeSettings = GameObject.Find("MainCanvas").GetComponent<UIPS3Eye>();

		objDepthDocument = GameObject.Find("Main Camera").GetComponent<DepthDocument>();
		objPS3EyeDocument = GameObject.Find("Main Camera").GetComponent<PS3EyeDocument>();

		objOutputView = GameObject.Find("OutputView");

		// set output view dimension
		if (mainSettings.GetSensorDevice() == (int)UIMain.SENSOR_DEVICES.KINECTV2)
		{
			// Output view proportions follow the frame aspect: 192×159 on the Kinect path and
			// 192×144 when the device value is 1.
			objOutputView.transform.localScale = new Vector3(192, 159, 1);
		}
		else if (mainSettings.GetSensorDevice() == 1)
		{
			objOutputView.transform.localScale = new Vector3(192, 144, 1);
		}

		// Negates x to mirror the view horizontally; this applies to whatever scale is current,
		// including the scene's own scale if neither branch matched.
		objOutputView.transform.localScale = Vector3.Scale(objOutputView.transform.localScale, new Vector3(-1, 1, 1));

		objTL = GameObject.Find("OutputViewTL");
		objBR = GameObject.Find("OutputViewBR");

		// The corner spheres stay hidden until Update finds device value 1 selected.
		sphereTL = this.transform.Find("SphereTL").gameObject;
		sphereTR = this.transform.Find("SphereTR").gameObject;
		sphereBL = this.transform.Find("SphereBL").gameObject;
		sphereBR = this.transform.Find("SphereBR").gameObject;
		sphereTL.SetActive(false);
		sphereTR.SetActive(false);
		sphereBL.SetActive(false);
		sphereBR.SetActive(false);

		outputCameraOriginPos = GameObject.Find("OutputCamera").transform.position;
		objSmoothView = GameObject.Find("SmoothView");
		// SmoothView is mirrored the same way as OutputView, so both show the image with the same
		// orientation.
		objSmoothView.transform.localScale = Vector3.Scale(objSmoothView.transform.localScale, new Vector3(-1, 1, 1));
	}

	// Update is called once per frame
	void Update()
	{
		// Nothing is read from the sensors until startDelay runs out; the frame that brings it to
		// zero or below still returns early.
		if (this.startDelay > 0) {
		    this.startDelay -= Time.deltaTime;
		    return;
		}

		Texture2D heightTexture = null;
		if (mainSettings.GetSensorDevice() == (int)UIMain.SENSOR_DEVICES.KINECTV2)
		{
			heightTexture = this.objDepthDocument.GetDepthTexture();
		}
		else if (mainSettings.GetSensorDevice() == 1)
		{
			heightTexture = this.objPS3EyeDocument.GetPS3EyeTexture(this.ps3eyeSettings.GetSelectedCameraIndex());
		}

		// If there is no frame yet, or the device value is one neither branch handles, the frame
		// is skipped and textures and camera are left untouched.
		if (heightTexture == null)
		{
			return;
		}

		Texture2D output = null;

		if (mainSettings.GetSensorDevice() == (int)UIMain.SENSOR_DEVICES.KINECTV2)
		{
			if (depthTemp == null)
			{
				depthTemp = new Texture2D(heightTexture.width, heightTexture.height, TextureFormat.RGBA32, false);
			}

			// The flips below work on depthTemp, a separate texture, so the texture returned by
			// GetDepthTexture is not changed here.
			depthTemp.LoadRawTextureData(heightTexture.GetRawTextureData());
			depthTemp.Apply();

			if(kinectSettings.GetFlipLeftRight() == -1)
			{
				Mat tmp = new Mat(depthTemp.height, depthTemp.width, CvType.CV_8UC4);
				Utils.texture2DToMat(depthTemp, tmp);
				// OpenCV flip code 1 mirrors left to right; the result is written back and
				// uploaded with Apply.
				Core.flip(tmp, tmp, 1);
				Utils.matToTexture2D(tmp, depthTemp);
				tmp.Dispose();

				depthTemp.Apply();
			}

			if(kinectSettings.GetFlipUpDown() == -1)
			{
				Mat tmp = new Mat(depthTemp.height, depthTemp.width, CvType.CV_8UC4);
				Utils.texture2DToMat(depthTemp, tmp);
				// Flip code 0 mirrors top to bottom; both flips can apply in the same frame, which
				// gives a 180° turn.
				Core.flip(tmp, tmp, 0);
				Utils.matToTexture2D(tmp, depthTemp);
				tmp.Dispose();

				depthTemp.Apply();
			}

			output = depthTemp;
		}
		else if (mainSettings.GetSensorDevice() == 1)
		{
			// A rotation change invalidates every texture sized from the previous output, since
			// 90° turns swap width and height.
			if(lastRotate != ps3eyeSettings.GetRotate(ps3eyeSettings.GetSelectedCameraIndex()))
			{
				lastRotate = ps3eyeSettings.GetRotate(ps3eyeSettings.GetSelectedCameraIndex());

				DestroyImmediate(source);
				DestroyImmediate(temp);

				DestroyImmediate(sourceRt);
				DestroyImmediate(tempRt);

				DestroyImmediate(scaledSourceRt);
				DestroyImmediate(scaledTempOutputRt);

				for(int i = 0; i < buffersRt.Length; ++i)
				{
					DestroyImmediate(buffersRt[i]);
				}

				DestroyImmediate(prevRt);

				// These resets make this frame reallocate the views at the new size and refresh
				// source at once. Because lastMapMode no longer matches, the module is also torn
				// down and rebuilt with the new w and h.
				initViews = true;
				updateTimer = 0;
				lastMapMode = -1;
			}

			// depthTempH keeps the frame's width×height for rotations 0 and 2, and depthTempV has
			// the swapped size for 1 and 3; for a 640×480 frame, depthTempV is 480 wide and 640
			// high.
			if (depthTempH == null)
			{
				depthTempH = new Texture2D(heightTexture.width, heightTexture.height, TextureFormat.RGBA32, false);
			}
			if (depthTempV == null)
			{
				depthTempV = new Texture2D(heightTexture.height, heightTexture.width, TextureFormat.RGBA32, false);
			}

			// Each case sets the output view to 4:3 or 3:4 proportions, mirrored in x as in Start,
			// and writes the rotated frame into the texture of matching shape.
			switch (ps3eyeSettings.GetRotate(ps3eyeSettings.GetSelectedCameraIndex()))
			{
				case 0:
				{
					objOutputView.transform.localScale = Vector3.Scale(new Vector3(192, 144, 1), new Vector3(-1, 1, 1));

					// Rotation 0 passes the frame through unchanged, still going through a Mat so
					// that it lands in depthTempH.
					Mat src = new Mat(heightTexture.height, heightTexture.width, CvType.CV_8UC4);
					Utils.texture2DToMat(heightTexture, src);

					Utils.matToTexture2D(src, this.depthTempH);
					src.Dispose();
					this.depthTempH.Apply();
					output = this.depthTempH;
				}
				break;
				case 1:
				{
					objOutputView.transform.localScale = Vector3.Scale(new Vector3(144, 192, 1), new Vector3(-1, 1, 1));

					Mat src = new Mat(heightTexture.height, heightTexture.width, CvType.CV_8UC4);
					Utils.texture2DToMat(heightTexture, src);

					Mat dst = new Mat();
					Core.rotate(src, dst, Core.ROTATE_90_COUNTERCLOCKWISE);

					Utils.matToTexture2D(dst, this.depthTempV);
					src.Dispose();
					dst.Dispose();
					this.depthTempV.Apply();
					output = this.depthTempV;
				}
				break;
				case 2:
				{
					objOutputView.transform.localScale = Vector3.Scale(new Vector3(192, 144, 1), new Vector3(-1, 1, 1));

					Mat src = new Mat(heightTexture.height, heightTexture.width, CvType.CV_8UC4);
					Utils.texture2DToMat(heightTexture, src);

					Mat dst = new Mat();
					Core.rotate(src, dst, Core.ROTATE_180);

					Utils.matToTexture2D(dst, this.depthTempH);
					src.Dispose();
					dst.Dispose();
					this.depthTempH.Apply();
					output = this.depthTempH;
				}
				break;
				case 3:
				{
					objOutputView.transform.localScale = Vector3.Scale(new Vector3(144, 192, 1), new Vector3(-1, 1, 1));

					Mat src = new Mat(heightTexture.height, heightTexture.width, CvType.CV_8UC4);
					Utils.texture2DToMat(heightTexture, src);

					Mat dst = new Mat();
					Core.rotate(src, dst, Core.ROTATE_90_CLOCKWISE);

					Utils.matToTexture2D(dst, this.depthTempV);
					src.Dispose();
					dst.Dispose();
					this.depthTempV.Apply();
					output = this.depthTempV;
				}
				break;
			}
		}

		// Output size after rotation; every view texture and the module are sized from it.
		int w = output.width;
		int h = output.height;

		// The scaled size is rounded; for example, w=640 with a factor of 0.5 gives scaledW=320.
		int scaledW = Mathf.RoundToInt(w * mainSettings.GetScaleFactor());
		int scaledH = Mathf.RoundToInt(h * mainSettings.GetScaleFactor());

		if (initViews)
		{
			initViews = false;

			source = new Texture2D(w, h, TextureFormat.RGBA32, false);
			sourceRt = new RenderTexture(w, h, 0);
			// Random-write access lets compute shaders write into these textures, and point
			// filtering keeps pixels from being blended when sampled.
			sourceRt.enableRandomWrite = true;
			sourceRt.filterMode = FilterMode.Point;
			sourceRt.Create();

			temp = new Texture2D(w, h, TextureFormat.RGBA32, false);
			tempRt = new RenderTexture(w, h, 0);
			tempRt.filterMode = FilterMode.Point;
			tempRt.enableRandomWrite = true;
			tempRt.Create();

			for(int i = 0; i < buffersRt.Length; ++i)
			{
				buffersRt[i] = new RenderTexture(w, h, 0);
				buffersRt[i].filterMode = FilterMode.Point;
				buffersRt[i].enableRandomWrite = true;
				buffersRt[i].Create();
			}

			prevRt = new RenderTexture(w, h, 0);
			prevRt.filterMode = FilterMode.Point;
			prevRt.enableRandomWrite = true;
			prevRt.Create();

			scaledSourceRt = new RenderTexture(scaledW, scaledH, 0);
			scaledSourceRt.enableRandomWrite = true;
			scaledSourceRt.filterMode = FilterMode.Point;
			scaledSourceRt.Create();


			scaledTempOutputRt = new RenderTexture(scaledW, scaledH, 0);
			scaledTempOutputRt.enableRandomWrite = true;
			scaledTempOutputRt.filterMode = FilterMode.Point;
			scaledTempOutputRt.Create();
		}

		RaycastHit hit;
		// Casts a ray from OutputCamera through the mouse position, up to 10000 units long;
		// hit.collider stays null on a miss.
		Camera cam = GameObject.Find("OutputCamera").GetComponent<Camera>();
		Ray ray = cam.ScreenPointToRay(Input.mousePosition);
		Physics.Raycast(cam.transform.position, ray.direction, out hit, 10000);

		// -1 coordinates and a zero hit point tell the module there is no valid cursor position.
		float cx = -1;
		float cy = -1;
		Vector3 cHit = Vector3.zero;

		if (hit.collider)
		{
			// The hit point and the two corner markers are brought into OutputView's unrotated,
			// unscaled frame, so the cursor can be expressed as a fraction of the TL-to-BR span.
			Vector3 scale = objOutputView.transform.localScale;
			scale = new Vector3(1 / scale.x, 1 / scale.y, 1 / scale.z);

			Vector3 ltPoint = Vector3.Scale(Quaternion.Inverse(objOutputView.transform.rotation) * (objTL.transform.position - objOutputView.transform.position), scale);
			Vector3 brPoint = Vector3.Scale(Quaternion.Inverse(objOutputView.transform.rotation) * (objBR.transform.position - objOutputView.transform.position), scale);
			Vector3 crPoint = Vector3.Scale(Quaternion.Inverse(objOutputView.transform.rotation) * (hit.point - objOutputView.transform.position), scale);

			// Linear map to pixels: a hit halfway between TL and BR in x gives dx = 0.5 × w, for
			// example 320 when w=640. Hits beyond the markers give values below 0 or above w.
			float dx = (crPoint.x - ltPoint.x) / (brPoint.x - ltPoint.x) * w;
			float dy = (crPoint.y - ltPoint.y) / (brPoint.y - ltPoint.y) * h;

			if (mainSettings.GetSensorDevice() == (int)UIMain.SENSOR_DEVICES.KINECTV2)
			{
				Rect rcMap = kinectSettings.GetMapRect();
				// A zero-width or zero-height map rectangle means no restriction; otherwise,
				// cursor positions outside the rectangle are dropped and stay at -1.
				if (rcMap.width != 0 && rcMap.height != 0)
				{
					if (rcMap.Contains(new Vector2(dx, dy)))
					{
						cx = dx;
						cy = dy;
						cHit = hit.point;
					}
				}
				else
				{
					cx = dx;
					cy = dy;
					cHit = hit.point;
				}
			}
			else if (mainSettings.GetSensorDevice() == 1)
			{
				// The PS3Eye path accepts every hit without a rectangle check.
				cx = dx;
				cy = dy;
				cHit = hit.point;
			}
		}

		// update texture
		updateTimer -= Time.deltaTime;
		// Texture refresh is limited to once every 0.3 seconds; the first processed frame
		// refreshes at once because the timer starts at 0.
		if (updateTimer <= 0)
		{
			updateTimer = 0.3f;

			// source keeps the last refreshed frame, which the module reads on every frame in
			// between refreshes.
			source.LoadRawTextureData(output.GetRawTextureData());
			source.Apply();

			// The CPU texture is blitted into sourceRt and read back into a Mat so that OpenCV can
			// resize it for scaledSourceRt.
			Graphics.Blit(source, sourceRt);

			Mat srcMat = new Mat(h, w, CvType.CV_8UC4);
			Utils.textureToMat(sourceRt, srcMat);

			Mat scaledSrcMat = new Mat();
			// The resize follows the scale factor used to size scaledSourceRt.
			Imgproc.resize(srcMat, scaledSrcMat, new Size(scaledW, scaledH));
			Utils.matToTexture(scaledSrcMat, scaledSourceRt);
			srcMat.Dispose();
			scaledSrcMat.Dispose();
		}

		// A mode change disposes of the old module first; setting lastMapMode to -1 lets the
		// switch below build the replacement in this same frame.
		if(lastMapMode != mainSettings.GetMapMode() && defaultModule != null)
		{
			defaultModule.CleanUp();
			defaultModule = null;
			lastMapMode = -1;
		}

		// mode
		int mode = mainSettings.GetMapMode();
		switch (mode)
		{
			// Only REALSAND creates a module; other modes leave defaultModule null and draw
			// nothing here.
			case (int)UIMain.MAP_MODE.REALSAND:
			{
				if(lastMapMode != mainSettings.GetMapMode())
				{
					lastMapMode = mainSettings.GetMapMode();

					defaultModule = new DefaultModule(objOutputView, w, h, mainSettings.GetScaleFactor());
				}

				// The module gets the cursor in pixels (or -1) and its world hit point, then draws
				// with both the full-size and the scaled render textures.
				defaultModule.UpdateModule(source, cx, cy, cHit);
				defaultModule.DrawModule(sourceRt, scaledSourceRt);
			}
			break;
		}

		if (mainSettings.GetSensorDevice() == (int)UIMain.SENSOR_DEVICES.KINECTV2)
		{
			// OutputCamera is offset from its start position: the move settings shift it in the
			// opposite x and y direction, and the zoom value moves it along z.
			GameObject.Find("OutputCamera").transform.position = outputCameraOriginPos + new Vector3(-kinectSettings.GetMoveX(), -kinectSettings.GetMoveY(), kinectSettings.GetTopomapZoomValue());
		}
		else if (mainSettings.GetSensorDevice() == 1)
		{
			GameObject.Find("OutputCamera").transform.position = outputCameraOriginPos + new Vector3(-ps3eyeSettings.GetMoveX(this.ps3eyeSettings.GetSelectedCameraIndex()), -ps3eyeSettings.GetMoveY(this.ps3eyeSettings.GetSelectedCameraIndex()), ps3eyeSettings.GetTopomapZoomValue(this.ps3eyeSettings.GetSelectedCameraIndex()));
		}

		if (mainSettings.GetSensorDevice() == 1)
		{
			sphereTL.SetActive(true);
			sphereTR.SetActive(true);
			sphereBL.SetActive(true);
			sphereBR.SetActive(true);

			var landmarkViewLT = GameObject.Find("OutputViewTL");
			var landmarkViewBR = GameObject.Find("OutputViewBR");

			int rectWidth = 0;
			int rectHeight = 0;

			// Landmarks are given in pixels of the rotated frame, so for rotations 1 and 3 the
			// configured width and height are swapped.
			switch (ps3eyeSettings.GetRotate(this.ps3eyeSettings.GetSelectedCameraIndex()))
			{
				case 0:
				case 2:
				{
					rectWidth = ps3eyeSettings.GetWidth(this.ps3eyeSettings.GetSelectedCameraIndex());
					rectHeight = ps3eyeSettings.GetHeight(this.ps3eyeSettings.GetSelectedCameraIndex());
				}
				break;
				case 1:
				case 3:
				{
					rectWidth = ps3eyeSettings.GetHeight(this.ps3eyeSettings.GetSelectedCameraIndex());
					rectHeight = ps3eyeSettings.GetWidth(this.ps3eyeSettings.GetSelectedCameraIndex());
				}
				break;
			}

			// TL
			Vector2 landmarkTL = ps3eyeSettings.GetTL(this.ps3eyeSettings.GetSelectedCameraIndex());
			// Maps a landmark linearly between the TL and BR markers: x=0 lands on TL's x and
			// x=rectWidth on BR's x. For example, x=160 of 640 lands a quarter of the way across.
			Vector2 newLandmarkTL = new Vector2(landmarkTL.x * (landmarkViewBR.transform.localPosition.x - landmarkViewLT.transform.localPosition.x) / rectWidth + landmarkViewLT.transform.localPosition.x,
				landmarkTL.y * (landmarkViewBR.transform.localPosition.y - landmarkViewLT.transform.localPosition.y) / rectHeight + landmarkViewLT.transform.localPosition.y);

			// TR
			Vector2 landmarkTR = ps3eyeSettings.GetTR(this.ps3eyeSettings.GetSelectedCameraIndex());
			Vector2 newLandmarkTR = new Vector2(landmarkTR.x * (landmarkViewBR.transform.localPosition.x - landmarkViewLT.transform.localPosition.x) / rectWidth + landmarkViewLT.transform.localPosition.x,
				landmarkTR.y * (landmarkViewBR.transform.localPosition.y - landmarkViewLT.transform.localPosition.y) / rectHeight + landmarkViewLT.transform.localPosition.y);

			// BL
			Vector2 landmarkBL = ps3eyeSettings.GetBL(this.ps3eyeSettings.GetSelectedCameraIndex());
			Vector2 newLandmarkBL = new Vector2(landmarkBL.x * (landmarkViewBR.transform.localPosition.x - landmarkViewLT.transform.localPosition.x) / rectWidth + landmarkViewLT.transform.localPosition.x,
				landmarkBL.y * (landmarkViewBR.transform.localPosition.y - landmarkViewLT.transform.localPosition.y) / rectHeight + landmarkViewLT.transform.localPosition.y);

			// BR
			Vector2 landmarkBR = ps3eyeSettings.GetBR(this.ps3eyeSettings.GetSelectedCameraIndex());
			Vector2 newLandmarkBR = new Vector2(landmarkBR.x * (landmarkViewBR.transform.localPosition.x - landmarkViewLT.transform.localPosition.x) / rectWidth + landmarkViewLT.transform.localPosition.x,
				landmarkBR.y * (landmarkViewBR.transform.localPosition.y - landmarkViewLT.transform.localPosition.y) / rectHeight + landmarkViewLT.transform.localPosition.y);

			// Local positions are set first, so the world positions read for the lines below are
			// current.
			sphereTL.transform.localPosition = new Vector3(newLandmarkTL.x, newLandmarkTL.y, -0.5f);
			sphereTR.transform.localPosition = new Vector3(newLandmarkTR.x, newLandmarkTR.y, -0.5f);
			sphereBL.transform.localPosition = new Vector3(newLandmarkBL.x, newLandmarkBL.y, -0.5f);
			sphereBR.transform.localPosition = new Vector3(newLandmarkBR.x, newLandmarkBR.y, -0.5f);

			// Each sphere's LineRenderer draws one edge; together they close the outline
			// TL→TR→BR→BL→TL in world space.
			LineRenderer lineRenderer = sphereTL.GetComponent<LineRenderer> ();
			lineRenderer.SetPosition(0, sphereTL.transform.position);
			lineRenderer.SetPosition(1, sphereTR.transform.position);

			lineRenderer = sphereTR.GetComponent<LineRenderer> ();
			lineRenderer.SetPosition(0, sphereTR.transform.position);
			lineRenderer.SetPosition(1, sphereBR.transform.position);

			lineRenderer = sphereBR.GetComponent<LineRenderer> ();
			lineRenderer.SetPosition(0, sphereBR.transform.position);
			lineRenderer.SetPosition(1, sphereBL.transform.position);

			lineRenderer = sphereBL.GetComponent<LineRenderer> ();
			lineRenderer.SetPosition(0, sphereBL.transform.position);
			lineRenderer.SetPosition(1, sphereTL.transform.position);
		}

		// SmoothView shows sourceRt, the full-size render texture that is also passed to the
		// module.
		objSmoothView.GetComponent<Renderer>().material.mainTexture = sourceRt;
	}

	/// <summary>
	/// Releases the module, puts OutputCamera back at its start position and destroys the textures
	/// this component created; SandboxController calls it before removing the component.
	/// </summary>
	public void CleanUp()
	{
		if(defaultModule != null)
		{
			defaultModule.CleanUp();

			defaultModule = null;
		}

		GameObject.Find("OutputCamera").transform.position = outputCameraOriginPos;

		DestroyImmediate(source);
		DestroyImmediate(temp);

		DestroyImmediate(sourceRt);
		DestroyImmediate(tempRt);

		DestroyImmediate(scaledSourceRt);
		DestroyImmediate(scaledTempOutputRt);

		for(int i = 0; i < buffersRt.Length; ++i)
		{
			DestroyImmediate(buffersRt[i]);
		}

		DestroyImmediate(prevRt);

		DestroyImmediate(depthTemp);
		DestroyImmediate(depthTempH);
		DestroyImmediate(depthTempV);
	}
}
