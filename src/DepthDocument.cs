using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using OpenCVForUnity;
using Windows.Kinect;

public class DepthDocument : MonoBehaviour
{
    private KinectSensor sensor;
    private DepthFrameReader depthReader;

    /// <summary>
    /// The Kinect v2 depth frame is 512x424; both are read from the sensor's frame description in
    /// Awake.
    /// </summary>
    private int width;
    private int height;

    /// <summary>
    /// One depth per pixel in millimetres, top row first; 0 means the sensor got no reading there.
    /// </summary>
    ushort[] depthData;
    byte[] heightData;

    Texture2D depthTex;

    private UIKinect kinectSettings;

    /// <summary>
    /// Returns null until the first depth frame has arrived; after that the same texture is
    /// refreshed in place on every frame.
    /// </summary>
    public Texture2D GetDepthTexture(){
        return depthTex;
    }

    void Awake()
    {
        sensor = KinectSensor.GetDefault();
        depthReader = sensor.DepthFrameSource.OpenReader();

        width = sensor.DepthFrameSource.FrameDescription.Width;
        height = sensor.DepthFrameSource.FrameDescription.Height;

        //create managed buffers for the depth frame and the height image made from it
        depthData = new ushort[width * height];
        heightData = new byte[width * height];

        if (!sensor.IsOpen)
        {
            sensor.Open();
        }
    }

    void Start()
    {
        // Subscribed in Start and removed during shutdown, so the handler does not outlive the
        // sensor.
        SceneManager.sceneUnloaded += OnSceneUnloaded;

        // Requires an object named MainCanvas with a UIKinect component; the capture range is read
        // from it on every frame that brings depth.
        kinectSettings = GameObject.Find("MainCanvas").GetComponent<UIKinect>();
    }

    //called every frame
    void Update()
    {
        if (depthReader == null)
            return;

        // Null whenever the sensor has no new frame; the texture then keeps the last one.
        DepthFrame frame = depthReader.AcquireLatestFrame();
        if (frame == null)
            return;

        frame.CopyFrameDataToArray(depthData);
        frame.Dispose();

        ushort minDistance = kinectSettings.GetMinCaptureDistance();
        ushort maxDistance = kinectSettings.GetMaxCaptureDistance();

        // The nearest allowed depth becomes white (255) and the farthest black, so higher sand
        // shows brighter. Depths outside the range, and missing readings, are 0. Example: with
        // 500 and 4000, a depth of 2250 gives 127.
        for (int i = 0; i < depthData.Length; i++)
        {
            ushort d = depthData[i];
            if (d < minDistance || d > maxDistance || maxDistance <= minDistance)
            {
                heightData[i] = 0;
            }
            else
            {
                heightData[i] = (byte)(255 * (maxDistance - d) / (maxDistance - minDistance));
            }
        }

        //create tex2d on the first frame, always RGBA32 format,opencv handles the conversion
        if (depthTex == null)
        {
            depthTex = new Texture2D(width, height, TextureFormat.RGBA32, false);
        }

        Mat heightMat = new Mat(height, width, CvType.CV_8UC1);
        heightMat.put(0, 0, heightData);
        // Flip code 0 mirrors around the horizontal axis, turning the top-down sensor rows into
        // the bottom-up row order Unity textures use, as PS3EyeDocument does.
        Core.flip(heightMat, heightMat, 0);

        Utils.matToTexture2D(heightMat, depthTex);
        depthTex.Apply();
        heightMat.Dispose();
    }

    /// <summary>
    /// This can run twice, from scene unload and from quit; the reader and sensor are dropped
    /// after closing so the second pass does nothing more.
    /// </summary>
    void OnApplicationQuit()
    {
        if (depthReader != null)
        {
            depthReader.Dispose();
            depthReader = null;
        }

        if (sensor != null)
        {
            if (sensor.IsOpen)
            {
                sensor.Close();
            }
            sensor = null;
        }

        SceneManager.sceneUnloaded -= OnSceneUnloaded;
    }

    /// <summary>
    /// Only unloading the scene named MainScene closes the sensor; other scenes leave it open.
    /// </summary>
    private void OnSceneUnloaded(Scene scene)
    {
        if(scene.name == "MainScene"){
            OnApplicationQuit();
        }
    }
}
