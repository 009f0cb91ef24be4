/*
 * Turns the frames of connected PS3 Eye cameras, read through a native library, into Unity
 * textures. Awake initializes the library and asks it for the cameras twice: once for the count,
 * then again for one fixed 256-byte path slot per camera. It then starts each camera at 640x480
 * and 60 fps, and gives each camera an unmanaged buffer, a managed byte array and an RGBA32
 * texture. Each Update pushes the UIPS3Eye settings to every camera, reads a frame, flips it, and
 * converts it through an OpenCV Mat into that camera's texture. The per-camera arrays share one
 * index, which is also the idx passed to every native call. Teardown frees the buffers, stops the
 * cameras and uninitializes the library, either on quit or when "MainScene" unloads.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using OpenCVForUnity;

public class PS3EyeDocument : MonoBehaviour
{
    /// <summary>
    /// Every native call below that takes idx is made with a camera index from 0 to count-1, in the
    /// order in which list_cameras wrote the paths.
    /// </summary>
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern void preinit_concurrency_runtime();
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern int list_cameras(IntPtr paths);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern int get_camera_index([MarshalAs(UnmanagedType.LPStr)] string ansiPath);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern void start_camera(int idx, int width, int height, int fps);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern void read_camera(int idx, IntPtr buf);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern void stop_camera(int idx);
    //OutputFormat_BGR:3. OutputFormat_Gray:1
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
	public static extern uint getOutputBytesPerPixel(int idx);

    /*   Setters   */

    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern void setAutoGain(int idx, bool val);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern void setGain(int idx, byte val);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern void setAutoWhiteBalance(int idx, bool val);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern void setExposure(int idx, byte val);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern void setSharpness(int idx, byte val);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern void setContrast(int idx, byte val);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern void setBirghtness(int idx, byte val);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern void setHue(int idx, byte val);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern void setRedBalance(int idx, byte val);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern void setBlueBalance(int idx, byte val);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern void setGreenBalance(int idx, byte val);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern void setHFlip(int idx, bool val);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern void setVFlip(int idx, bool val);

	/*   Getters   */

    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern bool getAutoGain(int idx);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern byte getGain(int idx);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern bool getAutoWhiteBalance(int idx);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern byte getExposure(int idx);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern byte getSharpness(int idx);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern byte getContrast(int idx);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern byte getBirghtness(int idx);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern byte getHue(int idx);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern byte getRedBalance(int idx);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern byte getBlueBalance(int idx);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern byte getGreenBalance(int idx);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern bool getHFlip(int idx);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern bool getVFlip(int idx);
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern void init_cameras();
    [DllImport("ps3eye_x64_copy", CallingConvention = CallingConvention.Cdecl)]
    public static extern void uninit_cameras();


    /// <summary>
    /// Size of one path slot in the list_cameras buffer, including the terminating zero byte.
    /// </summary>
    const int MAX_USB_PATH_INCZERO = 256;
    /// <summary>
    /// width, height and fps are passed to start_camera and also size every buffer, Mat and
    /// texture; all of these must agree, because the buffers are allocated only once in Awake.
    /// </summary>
    private int width = 640;
    private int height = 480;
    int fps = 60;

    /// <summary>
    /// Parallel per-camera arrays, all of length count and indexed by camera index.
    /// </summary>
    Texture2D[] tex2D;
    IntPtr[] framePtr;
    byte[][] frame;

    /// <summary>
    /// Filled from getOutputBytesPerPixel: 1 for gray, 3 for BGR. For example, 640*480*3 = 921,600
    /// bytes per BGR frame.
    /// </summary>
    int[] bytesPerPixel;
	string[] devices;

    private int count;                                          //number of connected ps3eye
    /// <summary>
    /// Found in Start; Update reads every camera setting from it each frame.
    /// </summary>
    private UIPS3Eye ps3eyeSettings;

    public string[] GetDevices(){ return devices; }

    /// <summary>
    /// Returns null when no cameras were found; otherwise i is not range-checked and must be below
    /// count.
    /// </summary>
    public Texture2D GetPS3EyeTexture(int i){
        if(count == 0)
            return null;
        return tex2D[i];
    }

    void Awake()
    {
        // The library must be initialized before cameras can be listed or started.
        init_cameras();
        //get number of ps3eye
        count = list_cameras(IntPtr.Zero);

        // Create one big array and Marshal.Copy to it
        //Size the array to hold `count` strings of length 256.
        byte[] outdata = new byte[MAX_USB_PATH_INCZERO * count];

        // With count 0 this is a zero-byte allocation, and the loops below do nothing.
        IntPtr result = Marshal.AllocCoTaskMem(MAX_USB_PATH_INCZERO * count);
        list_cameras(result);

        // The unmanaged buffer is copied out before it is freed, so only outdata is used
        // afterwards.
        Marshal.Copy(result, outdata, 0, outdata.Length);
        Marshal.FreeCoTaskMem(result);

        //separate the strings from the 1-d array to 2-d array
        devices = new string[count];
        for (int i = 0; i < count; ++i)
        {
            byte[] dest = new byte[MAX_USB_PATH_INCZERO];
            // Slot i begins at byte i*256; for example, camera 2 starts at byte 512.
            System.Buffer.BlockCopy(outdata, i * MAX_USB_PATH_INCZERO, dest, 0, dest.Length);
            // Decodes the whole 256-byte slot as ASCII, not just the bytes before the first zero.
            devices[i] = Encoding.ASCII.GetString(dest);
            Debug.Log("Camera: " + devices[i]);
            // Logs the index the library reports for this path, for comparison with the loop index
            // i.
            Debug.Log("Index: " + get_camera_index(devices[i]));
        }

        bytesPerPixel = new int[count];

        framePtr = new IntPtr[count];
        frame = new byte[count][];

        tex2D = new Texture2D[count];

        for(int i=0;i<count;i++){
            // The camera is started before its output format is queried, because the buffer sizes
            // below depend on bytesPerPixel.
            start_camera(i,width,height,fps);
            bytesPerPixel[i] = (int)getOutputBytesPerPixel(i);

            //create IntPtr size of framewidth*frameheight*bytesPerPixel
            framePtr[i] = Marshal.AllocCoTaskMem(width*height*bytesPerPixel[i]);
            //create managed part of byte[] where we store the readed buffer
            frame[i] = new byte[width*height*bytesPerPixel[i]];

            //create tex2d, always RGBA32 format,opencv handles automatically the conversion
            tex2D[i] = new Texture2D(width,height, TextureFormat.RGBA32, false);

        }
    }

    void Start()
    {
		// Subscribing here lets OnSceneUnloaded tear the cameras down when the scene is unloaded.
		SceneManager.sceneUnloaded += OnSceneUnloaded;

		// Requires a GameObject named "MainCanvas" with a UIPS3Eye component; if it is absent,
		// GameObject.Find returns null and this line throws.
		ps3eyeSettings = GameObject.Find("MainCanvas").GetComponent<UIPS3Eye>();
    }

	//called every frame
    void Update()
    {
        // All settings are sent every frame, so the UI values always overwrite whatever each
        // camera currently has.
        for (int i = 0; i < count; i++){
            //Set ps3eye camera settings
            setAutoGain(i, ps3eyeSettings.GetAutoGain(i));
            setGain(i, ps3eyeSettings.GetGain(i));
            setAutoWhiteBalance(i, ps3eyeSettings.GetAutoWhiteBalance(i));
            setExposure(i, ps3eyeSettings.GetExposure(i));
            setSharpness(i, ps3eyeSettings.GetSharpness(i));
            setContrast(i, ps3eyeSettings.GetContrast(i));
            setBirghtness(i, ps3eyeSettings.GetBrightness(i));
            setHue(i, ps3eyeSettings.GetHue(i));
            setRedBalance(i, ps3eyeSettings.GetRedBalance(i));
            setBlueBalance(i, ps3eyeSettings.GetBlueBalance(i));
            setGreenBalance(i, ps3eyeSettings.GetGreenBalance(i));
            setHFlip(i, ps3eyeSettings.GetHFlip(i));
            setVFlip(i, ps3eyeSettings.GetVFlip(i));

            //read next frame and write to the frame buffer
    		read_camera(i, framePtr[i]);
            //copy updated buffer to managed array buffer
            Marshal.Copy(framePtr[i], frame[i],0, frame[i].Length);

    		//convert the bytearray to texture
    		if (bytesPerPixel[i] == 1)			//CV_8UC1
            {
    			// A new Mat is made every frame for every camera and is disposed once copied.
    			Mat singlechannelMat = new Mat(height, width, CvType.CV_8UC1);

                //put the buffer to the mat
                singlechannelMat.put(0,0,frame[i]);
    			// flipCode 0 flips around the x-axis: camera rows run top-down, while Unity
    			// textures start at the bottom row.
    			Core.flip(singlechannelMat, singlechannelMat, 0);

                // The Mat is disposed only after its pixels are written into the texture; Apply
                // then uploads the texture to the GPU.
                Utils.matToTexture2D(singlechannelMat, tex2D[i]);
                singlechannelMat.Dispose();
    			tex2D[i].Apply();
    		}
    		else if (bytesPerPixel[i] == 3)		//CV_8UC3
            {
    			// Same path as the gray case, plus a channel swap, for 3-byte BGR output.
    			Mat multichannelMat = new Mat(height, width, CvType.CV_8UC3);

                //put the buffer to the mat
                multichannelMat.put(0, 0, frame[i]);
                Core.flip(multichannelMat, multichannelMat, 0);
                // The camera gives BGR; the texture takes RGB.
                Imgproc.cvtColor(multichannelMat, multichannelMat, Imgproc.COLOR_BGR2RGB);

                Utils.matToTexture2D(multichannelMat, tex2D[i]);
                multichannelMat.Dispose();
    			tex2D[i].Apply();
            }
		}
    }

    /// <summary>
    /// Frees each unmanaged frame buffer, stops each camera, and only after that uninitializes the
    /// library.
    /// </summary>
    void OnApplicationQuit()
    {
        //release buffer memory
        for (int i = 0; i < count; i++)
        {
            //release buffer memory.
            if (framePtr[i] != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(framePtr[i]);
                // Zeroing the pointer keeps a second call, such as quitting after MainScene was
                // unloaded, from freeing the same buffer again.
                framePtr[i] = IntPtr.Zero;
            }
            //stop camera
            stop_camera(i);
        }
        
        uninit_cameras();
        // Unsubscribing stops a later scene unload from calling back into this component.
        SceneManager.sceneUnloaded -= OnSceneUnloaded;
    }
	
	private void OnSceneUnloaded(Scene scene) //Cleanly closes camera to disable LED
	{
		// Only unloading MainScene releases the cameras; other scenes leave them running.
		if(scene.name == "MainScene"){
			OnApplicationQuit();
		}
    }
}
