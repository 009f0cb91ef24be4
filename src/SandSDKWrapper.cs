/*
 * Wraps two native libraries for a Unity scene, a validation library and a detection SDK, both
 * called through cdecl P/Invoke. A caller validates with ValidateLib, then calls InitLib, which
 * sets the static m_iflibInited flag. Next it calls CreateDetector, which allocates a native image
 * processor and returns a Detector subclass that holds the processor's uint handle. Each instance
 * method of the detector classes checks the flag before touching native code. Getters marshal a
 * struct into an unmanaged buffer, pass it with the handle, copy it back only on SUCCESS and free
 * it. Destroying the component calls FinalLibrary and clears the flag for every detector.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class SandSDKWrapper : MonoBehaviour {

    /// <summary>
    /// Both StringBuilder arguments are marshalled as writable buffers that the native side fills;
    /// ValidateLib gives each a capacity of 256.
    /// </summary>
    [DllImport("Verification", CallingConvention = CallingConvention.Cdecl)]
    private static extern int Api_Validate(string code, System.Text.StringBuilder codeOut, string randCode, System.Text.StringBuilder randCodeOut);

    [DllImport("Verification", CallingConvention = CallingConvention.Cdecl)]
    private static extern int Api_GetCursorVec([In, Out] System.IntPtr result);

    [DllImport("Verification", CallingConvention = CallingConvention.Cdecl)]
    private static extern int Api_Finalize();

    [DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
    private static extern int GetCamProperties([Out] System.IntPtr pProp, bool wait_for_init, uint pIP);

    [DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
    private static extern int SetCamProperties([In] System.IntPtr pProp, uint pIP);

    [DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
    private static extern int SetConfig([In] System.IntPtr conf, uint pIP);

    [DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
    private static extern int GetConfig([Out] System.IntPtr conf, uint pIP);

    /// <summary>
    /// The native side writes the new processor handle through ppIP, and CreateDetector reads it
    /// back as a Handle struct; imageType carries DATA_TYPE bits.
    /// </summary>
    [DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
    private static extern int CreateImageProcessor(int width, int height, int imageType,
                                                     System.IntPtr ppIP);

    [DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
    private static extern int RunCam(int w, int h, int camIdx, uint pIP);

    [DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
    private static extern int RunCamPSEye(int w, int h, int fps, string usbPath, uint pIP);

    [DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
    private static extern int StopCam(uint pIP);

    [DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
    private static extern int InitLibrary();

    [DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
    private static extern void FinalLibrary();

    [DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
    private static extern int Detect(System.IntPtr src, uint pIP);

    [DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
    private static extern int GetResults([In, Out] System.IntPtr result, uint pIP);


    [DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
    private static extern int GetOcclusionResults([In, Out] System.IntPtr result, uint pIP);

    [DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
    private static extern int GetOcclusionBufferedResults([In, Out] System.IntPtr result, uint pIP);

    [DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
    private static extern int DetectKC(System.IntPtr src, int width, int height, int pixelDataLength, [In, Out] System.IntPtr kc, float thre);

    [DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
    private static extern int UninitPS3Eye();

    [DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
    private static extern int InitPS3Eye();

    [DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
    private static extern int KinectBlockDetection(uint pIP);

    [DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
    private static extern int GetColorBlockResults([In, Out] System.IntPtr result, uint pIP);
    
    [DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
    private static extern int GetColorCalibrationPosition([In, Out] System.IntPtr pCalibPos, uint pIP);

    [DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
    private static extern int DoColorCalibration(int colorType, uint pIP);

	
	[DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
	public static extern int ApiStartWrap([In, Out] System.IntPtr pTex, uint pIP);
	
	[DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
	public static extern int ApiLoadWrapTemplate([In, Out] System.IntPtr filepath, uint pIP);
	
	[DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
	public static extern int ApiClearWrapTemplate(uint pIP);
	
	[DllImport("SandSDK", CallingConvention = CallingConvention.Cdecl)]
	public static extern int ApiGetWrapResult([In, Out] System.IntPtr pTex, uint pIP);
	

	/// <summary>
	/// Rows are indexed by (int)Resolution, so the row order must follow the enum. For example,
	/// KINECT_SIZE = 2 selects 512x424 and HD = 4 selects 1920x1080; reordering either one makes
	/// CreateDetector size processors wrongly.
	/// </summary>
	public static int[,] ResolutionParam = new int[,] {
		{320, 240},
		{640, 480},
		{512, 424},
		{1280,720},
		{1920,1080}
	};

    /// <summary>
    /// Static, so it is shared by every component instance and every detector. It becomes 1 only
    /// after InitLibrary returns SUCCESS.
    /// </summary>
    public static int m_iflibInited = 0;



    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

	
	/// <summary>
	/// Because the flag is static, destroying any instance of this component finalizes the library
	/// for all detectors. Clearing the flag makes their later calls return NOT_INITIALIZED without
	/// reaching native code.
	/// </summary>
	private void OnDestroy()
	{
        if (m_iflibInited != 0)
        {
            FinalLibrary();
            m_iflibInited = 0;
        }
    }

	/// <summary>
	/// Runs a challenge check. A fresh GUID string goes to Api_Validate, which fills udidSB and
	/// writes a response into randCodeSB. The method then hashes the same GUID itself and accepts
	/// the native return code only if the response equals that hash.
	/// </summary>
	public static ResultCode ValidateLib(string code, out string udid)
	{
		System.Text.StringBuilder 	udidSB = new System.Text.StringBuilder(256);
		System.Text.StringBuilder	randCodeSB = new System.Text.StringBuilder(256);
		System.Guid randCodeGen;
		randCodeGen = new System.Guid( );
		randCodeGen = System.Guid.NewGuid( );
		string randCodeStr = randCodeGen.ToString();
		ResultCode res = (ResultCode)Api_Validate(code, udidSB, randCodeStr, randCodeSB);

        System.Security.Cryptography.SHA256 sha256 = System.Security.Cryptography.SHA256.Create();
        // SHA-256 over the ASCII bytes of the GUID text followed by the salt constant; the native
        // response has to be derived from the same concatenation.
        byte[] bs = sha256.ComputeHash(System.Text.Encoding.ASCII.GetBytes(randCodeStr + "YOUR_VALIDATION_SALT"));

        string randCodeValidateStr = string.Empty;
        // Each byte becomes two lowercase hex digits, so the 32-byte digest gives a 64-character
        // string; the response must match it exactly, including case and length.
        foreach (byte b in bs)
        {
            randCodeValidateStr += b.ToString("x2");
        }

        int cmpRes = string.Compare(randCodeValidateStr, randCodeSB.ToString());
        // On a mismatch the native result is discarded: the method returns NOT_VALIDATED and sets
        // udid to a message instead of the native output.
        if(cmpRes == 0)
        {
            udid = udidSB.ToString ();
            return res;
        }
        else
        {
            udid = "genuine dll not found!";
            return ResultCode.NOT_VALIDATED;
        }
    }

	public static ResultCode InitLib()
	{
		// On failure the native code is returned and m_iflibInited keeps its previous value.
		ResultCode res = (ResultCode)InitLibrary();
		if (res == ResultCode.SUCCESS)
		{
			m_iflibInited = 1;
		    return ResultCode.SUCCESS;
		}
		return res;
	}

	/// <summary>
	/// Picks the processor's size and data type from the device, mode and resolution, and creates
	/// the processor. It then copies the returned handle into a new detector subclass. The declared
	/// type is Detector, so callers downcast to PassiveDetector, PS3EyeDetector, USBCamDetector or
	/// KinectColorBlockDetector depending on what they passed.
	/// </summary>
	public static ResultCode CreateDetector(Device device, RunningMode mode, Resolution res, out Detector detector)
	{
        detector = new Detector();
        // On this early return the caller gets a plain Detector whose m_handle is 0.
        if (m_iflibInited == 0)
            return ResultCode.NOT_INITIALIZED;

        System.IntPtr detNative;

        // Handle holds one uint, so this block is 4 bytes, just enough for the handle the native
        // call writes.
        int iSize = Marshal.SizeOf(typeof(Handle));

        detNative = Marshal.AllocHGlobal(iSize);

		ResultCode ret;
		// The lookup runs before any device check. For example, VGA = 1 reads 640 and 480. A
		// Resolution value outside 0–4 throws IndexOutOfRangeException here.
		int param_idx = (int)res;
		int width = ResolutionParam[param_idx, 0];
		int height = ResolutionParam[param_idx, 1];

		if (device == Device.KINECT)
		{
			// Active Kinect ignores res and always uses 512x424 with SELF_COLLECT_KINECT (0x1200).
			if (mode == RunningMode.ACTIVE)
			{
				ret = (ResultCode)CreateImageProcessor(512, 424, (int)DATA_TYPE.SELF_COLLECT_KINECT, detNative);
                Debug.Log("CreateDetector:" + ret);
                if (ret != ResultCode.SUCCESS)
                    return ret;
				detector = new KinectColorBlockDetector();
				Handle hd = (Handle) Marshal.PtrToStructure(detNative, typeof(Handle));
				detector.m_handle = hd.h;
				return ret;
			}
			// Passive Kinect accepts only KINECT_SIZE, so the table gives 512x424. DEPTH_16 is
			// 0x20 | 2 = 0x22, matching the ushort frames that PassiveDetector.Detect passes.
			if (res != Resolution.KINECT_SIZE)
				return ResultCode.INVALID_PARAMETER;
			ret = (ResultCode)CreateImageProcessor(width, height, (int)DATA_TYPE.DEPTH_16, detNative);
            Debug.Log("CreateDetector:" + ret);
            if (ret != ResultCode.SUCCESS)
                return ret;
            detector = new PassiveDetector();
			Handle passiveHd = (Handle) Marshal.PtrToStructure(detNative, typeof(Handle));
			detector.m_handle = passiveHd.h;
			return ret;
		}
		else if (device == Device.PS3Eye)
		{
			// PS3Eye accepts only QVGA or VGA and only ACTIVE mode.
			if (res != Resolution.QVGA && res != Resolution.VGA)
				return ResultCode.INVALID_PARAMETER;
			if (mode == RunningMode.PASSIVE)
				return ResultCode.INVALID_PARAMETER;
			// 0x1100 | 0x11 = 0x1111, which keeps the collection mode in the high bits and 8-bit
			// infrared in the low bits.
			ret = (ResultCode)CreateImageProcessor(width, height, (int)DATA_TYPE.SELF_COLLECT_PSEYE | (int)DATA_TYPE.INFRARED_8, detNative);
            Debug.Log("CreateDetector:" + ret);
            if (ret != ResultCode.SUCCESS)
                return ret;
			detector = new PS3EyeDetector();
			Handle hd = (Handle)Marshal.PtrToStructure(detNative, typeof(Handle));
			detector.m_handle = hd.h;
			return ret;
		}
		else if (device == Device.USBCAM)
		{
			// USBCAM takes any table resolution but rejects PASSIVE mode.
			if (mode == RunningMode.PASSIVE)
                return ResultCode.INVALID_PARAMETER;
				
		    // 0x1000 | 0x11 = 0x1011.
		    ret = (ResultCode)CreateImageProcessor(width, height, (int)DATA_TYPE.SELF_COLLECT | (int)DATA_TYPE.INFRARED_8, detNative);
            Debug.Log("CreateDetector:" + ret);
            if (ret != ResultCode.SUCCESS)
                return ret;

            detector = new USBCamDetector();
            Handle hd = (Handle)Marshal.PtrToStructure(detNative, typeof(Handle));
            detector.m_handle = hd.h;
            return ret;
		}

        // Reached only when device is none of the three named Device members.
        Marshal.FreeHGlobal(detNative);
		return ResultCode.INVALID_PARAMETER;
	}

	/// <summary>
	/// Pins the image, then hands native code its address, the dimensions, 4 (the byte size of one
	/// Color32) and the threshold, which defaults to 0.95. On any failure the caller gets a
	/// KeystoneCorrection with effective 0 and null corners.
	/// </summary>
	public static ResultCode DetectKC(Color32 [] image, int width, int height, out KeystoneCorrection kc, float threshold = 0.95f)
	{
		kc = new KeystoneCorrection();
		kc.effective = 0;
		System.IntPtr kcNative;
		int kcCorSizeofElement = Marshal.SizeOf(typeof(KeystoneCorrection));
		kcNative = Marshal.AllocHGlobal(kcCorSizeofElement);
		// Copies the zeroed kc into the buffer so the native call starts from effective = 0.
		Marshal.StructureToPtr(kc, kcNative, false);
		// Pinning stops the garbage collector from moving the array while native code reads
		// through the raw address; Free releases the pin afterwards.
		GCHandle hImage = GCHandle.Alloc(image, GCHandleType.Pinned);
		ResultCode ret = (ResultCode)DetectKC(hImage.AddrOfPinnedObject(), width, height, 4, kcNative, threshold);
		if (ret == ResultCode.SUCCESS) kc = (KeystoneCorrection) Marshal.PtrToStructure(kcNative, typeof(KeystoneCorrection));
		hImage.Free();
		
		Marshal.FreeHGlobal(kcNative);
		return ret;	
	}

	/// <summary>
	/// m_handle is the native processor handle set by CreateDetector; every native call on this
	/// detector passes it to select the processor.
	/// </summary>
	public class Detector
	{
		public uint m_handle;

		/// <summary>
		/// One-way copy: native code receives the marshalled copy and the buffer is freed at once.
		/// Changing the Config struct afterwards has no effect until SetConfig is called again.
		/// </summary>
		public ResultCode SetConfig(Config config)
		{
			if (m_iflibInited == 0)
				return ResultCode.NOT_INITIALIZED;
			System.IntPtr configNative;
			int configSize = Marshal.SizeOf(typeof(Config));
			configNative = Marshal.AllocHGlobal(configSize);
			Marshal.StructureToPtr(config, configNative, false);
			ResultCode res = (ResultCode)SandSDKWrapper.SetConfig(configNative, m_handle);
			Marshal.FreeHGlobal(configNative);
			return res;
		}

		public ResultCode GetConfig(out Config config)
		{
			// A default Config is returned when the library is not initialized or the native call
			// fails.
			config = new Config();
			if (m_iflibInited == 0)
				return ResultCode.NOT_INITIALIZED;
			System.IntPtr configNative;
			int configSize = Marshal.SizeOf(typeof(Config));
			configNative = Marshal.AllocHGlobal(configSize);
			ResultCode res = (ResultCode)SandSDKWrapper.GetConfig(configNative, m_handle);
			if (res == ResultCode.SUCCESS)
			config = (Config)Marshal.PtrToStructure(configNative, typeof(Config));
			Marshal.FreeHGlobal(configNative);
			return res;
		}
	}

	public class PassiveDetector : Detector
	{
		/// <summary>
		/// Pins the depth array for the duration of the native call only. A Kinect passive
		/// processor is created at 512x424, which is 217,088 ushort samples per frame.
		/// </summary>
		public ResultCode Detect(ushort[] depthData)
		{
			if (m_iflibInited == 0)
				return ResultCode.NOT_INITIALIZED;
			GCHandle hData = GCHandle.Alloc(depthData, GCHandleType.Pinned);
			ResultCode ret = (ResultCode)SandSDKWrapper.Detect(hData.AddrOfPinnedObject(), m_handle);
			hData.Free();
			return ret;
		}

		/// <summary>
		/// The counts are set to 0 first, so a failed call reports no tools or terrains. Result
		/// marshals to 1420 bytes: 4 + 2 × 16 × 44 + 8.
		/// </summary>
		public ResultCode GetResults(out Result result)
		{
			result = new Result();
			result.toolNum = 0;
			result.terrainNum = 0;
			if (SandSDKWrapper.m_iflibInited == 0)
				return ResultCode.NOT_INITIALIZED;

			System.IntPtr resultNative;
			int resultSize = Marshal.SizeOf(typeof(Result));
			resultNative = Marshal.AllocHGlobal(resultSize);
			Marshal.StructureToPtr(result, resultNative, false);
			ResultCode res = (ResultCode)SandSDKWrapper.GetResults(resultNative, m_handle);
			if (res == ResultCode.SUCCESS)
				result = (Result)Marshal.PtrToStructure(resultNative, typeof(Result));
			Marshal.FreeHGlobal(resultNative);
			return res;
		}
	}

	public class ActiveDetector : Detector
	{
		public ResultCode Stop()
		{
			if (m_iflibInited == 0)
				return ResultCode.NOT_INITIALIZED;
			// Halts capture on this handle; m_handle itself is left unchanged.
			return (ResultCode)StopCam(m_handle);
		}

        /// <summary>
        /// The counterpart to OcclusionResult, holding up to 8 frames of 128 circles each. The
        /// struct is 16,452 bytes: 4 + 8 × (4 + 128 × 16 + 4). frameNum stays 0 on failure.
        /// </summary>
        public ResultCode GeBufferedOcclusionResults(out BufferedOcclusionResult result)
        {
            result = new BufferedOcclusionResult();
            result.frameNum = 0;

            if (SandSDKWrapper.m_iflibInited == 0)
                return ResultCode.NOT_INITIALIZED;

            System.IntPtr resultNative;
            int resultSize = Marshal.SizeOf(typeof(BufferedOcclusionResult));
            resultNative = Marshal.AllocHGlobal(resultSize);
            Marshal.StructureToPtr(result, resultNative, false);
            ResultCode res = (ResultCode)SandSDKWrapper.GetOcclusionBufferedResults(resultNative, m_handle);
            if (res == ResultCode.SUCCESS)
                result = (BufferedOcclusionResult)Marshal.PtrToStructure(resultNative, typeof(BufferedOcclusionResult));
            Marshal.FreeHGlobal(resultNative);
            return res;
        }
	}

	public class PS3EyeDetector : ActiveDetector
	{
		/// <summary>
		/// These two static driver calls do not check m_iflibInited and need no detector handle.
		/// </summary>
		public static ResultCode UninitPS3eyeDriver()
		{
			return (ResultCode) UninitPS3Eye();
		}

		public static ResultCode InitPS3eyeDriver()
		{
			return (ResultCode) InitPS3Eye();			
		}

		/// <summary>
		/// Only QVGA (320x240) and VGA (640x480) reach native code; other values return
		/// INVALID_PARAMETER. fps and usbPath are passed through unchanged.
		/// </summary>
		public ResultCode Run(Resolution res, int fps, string usbPath)
		{
			if (m_iflibInited == 0)
				return ResultCode.NOT_INITIALIZED;

			if (res == Resolution.QVGA)
				return (ResultCode)RunCamPSEye(320, 240, fps, usbPath, m_handle);
			else if (res == Resolution.VGA)
				return (ResultCode)RunCamPSEye(640, 480, fps, usbPath, m_handle);
			return ResultCode.INVALID_PARAMETER;
		}

		/// <summary>
		/// wait_for_init is forwarded to native code as given. On failure the caller gets a default
		/// CameraProperty.
		/// </summary>
		public ResultCode GetCamProperties(out CameraProperty camProp, bool wait_for_init = true)
		{
			camProp =new CameraProperty();
			if (m_iflibInited == 0)
				return ResultCode.NOT_INITIALIZED;

			System.IntPtr camPropNative;
			int resultSize = Marshal.SizeOf(typeof(CameraProperty));
			camPropNative = Marshal.AllocHGlobal(resultSize);
			ResultCode res = (ResultCode)SandSDKWrapper.GetCamProperties(camPropNative, wait_for_init, m_handle);
			if (res == ResultCode.SUCCESS)
				camProp = (CameraProperty)Marshal.PtrToStructure(camPropNative, typeof(CameraProperty));
			Marshal.FreeHGlobal(camPropNative);
			return res;
		}

		/// <summary>
		/// The buffer is freed right after the call, so later edits to camProp need another
		/// SetCamProperties call.
		/// </summary>
		public ResultCode SetCamProperties(CameraProperty camProp)
		{
			if (m_iflibInited == 0)
				return ResultCode.NOT_INITIALIZED;

			System.IntPtr camPropNative;
			int resultSize = Marshal.SizeOf(typeof(CameraProperty));
			camPropNative = Marshal.AllocHGlobal(resultSize);
			Marshal.StructureToPtr(camProp, camPropNative, false);
			ResultCode res = (ResultCode)SandSDKWrapper.SetCamProperties(camPropNative, m_handle);
			Marshal.FreeHGlobal(camPropNative);
			return res;
		}
	}

	public class USBCamDetector : ActiveDetector
	{
	    /// <summary>
	    /// Maps four resolutions to pixel sizes and passes idx as the camera index. KINECT_SIZE is
	    /// not among them and returns INVALID_PARAMETER, even though CreateDetector accepts it for
	    /// USBCAM.
	    /// </summary>
	    public ResultCode Run(Resolution res, int idx, string usbPath)
	    {
            if (m_iflibInited == 0)
                return ResultCode.NOT_INITIALIZED;

            if (res == Resolution.QVGA)
		        return (ResultCode) RunCam(320, 240, idx, m_handle);
		    else if (res == Resolution.VGA)
		        return (ResultCode )RunCam(640, 480, idx, m_handle);
		    else if (res == Resolution.HALF_HD)
		        return (ResultCode)RunCam(1280, 720, idx, m_handle);
		    else if (res == Resolution.HD)
		        return (ResultCode)RunCam(1920, 1080, idx, m_handle);
		    return ResultCode.INVALID_PARAMETER;
	    }
	}

	public class KinectColorBlockDetector : ActiveDetector
	{
		public ResultCode Run()
		{
			if (m_iflibInited == 0)
				return ResultCode.NOT_INITIALIZED;
			// Starts color block detection on this handle; results are read with GetResult.
			return (ResultCode)KinectBlockDetection(m_handle);
		}

		/// <summary>
		/// All 60 items are built with status -1 before the flag check, so even a NOT_INITIALIZED
		/// return yields a full array of entries with status -1. Each ColorBlock is 56 bytes, so
		/// the buffer is 3360 bytes.
		/// </summary>
		public ResultCode GetResult(out ColorBlockResult result)
		{
			result = new ColorBlockResult();
			result.item = new ColorBlock[COLOR_BLOCK_RESULT_NUM];
			for (int i = 0; i < COLOR_BLOCK_RESULT_NUM; ++i)
			{			
				result.item[i] = new ColorBlock();
				result.item[i].status = -1;
			}
				
			if (m_iflibInited == 0)
			    return ResultCode.NOT_INITIALIZED;

            System.IntPtr resultNative;
			int resultSize = Marshal.SizeOf(typeof(ColorBlockResult));
			resultNative = Marshal.AllocHGlobal(resultSize);
			Marshal.StructureToPtr(result, resultNative, false);
			ResultCode res = (ResultCode)GetColorBlockResults(resultNative, m_handle);
			if (res == ResultCode.SUCCESS)
				result = (ColorBlockResult)Marshal.PtrToStructure(resultNative, typeof(ColorBlockResult));
			Marshal.FreeHGlobal(resultNative);
			return res;	
		}
		
		/// <summary>
		/// On failure the caller gets a default ColorCalibPos with num 0 and null nPos; the native
		/// side can fill up to COLOR_CALIB_POS_NUM (5) positions.
		/// </summary>
		public ResultCode GetColorCalibrationPosition(out ColorCalibPos calibPos)
		{
			calibPos = new ColorCalibPos();
			if (m_iflibInited == 0)
				return ResultCode.NOT_INITIALIZED;
				
            System.IntPtr result;
			int resultSize = Marshal.SizeOf(typeof(ColorCalibPos));
			result = Marshal.AllocHGlobal(resultSize);
			Marshal.StructureToPtr(calibPos, result, false);
			ResultCode res = (ResultCode)SandSDKWrapper.GetColorCalibrationPosition(result, m_handle);
			if (res == ResultCode.SUCCESS)
				calibPos = (ColorCalibPos)Marshal.PtrToStructure(result, typeof(ColorCalibPos));
			Marshal.FreeHGlobal(result);	
			return res;	
		}
		
		public ResultCode DoColorCalibration(ColorType colorType)
		{
			if (m_iflibInited == 0)
				return ResultCode.NOT_INITIALIZED;
				
			// The enum is passed as its integer value: UNKNOWN = -1, RED = 0, and so on up to
			// BLACK = 6.
			ResultCode res = (ResultCode)SandSDKWrapper.DoColorCalibration((int)colorType, m_handle);
			return res;	
		}
		
	}

	/// <summary>
	/// The low bits hold a LENGTH value (1–4), and bits 4–6 mark the kind: 0x10 infrared, 0x20
	/// depth, 0x40 RGB. For example, INFRARED_8 = 0x11 and RGB_24 = 0x43.
	/// </summary>
	public enum DATA_TYPE
	{
		LENGTH8 = 1,
		LENGTH16 = 2,
		LENGTH24 = 3,
		LENGTH32 = 4,
		DEPTH = (1<<5),
		INFRARED = (1<<4),
		RGB = (1<<6),
		INFRARED_8 = INFRARED | LENGTH8,
		INFRARED_16 = INFRARED | LENGTH16,
		DEPTH_16 = DEPTH | LENGTH16,
		RGB_24 = RGB | LENGTH24,
		/// <summary>
		/// These sit above bit 6, so OR-ing one with INFRARED_8 keeps both parts intact.
		/// </summary>
		SELF_COLLECT = 0x1000,
		SELF_COLLECT_PSEYE = 0x1100,
		SELF_COLLECT_KINECT = 0x1200,
	};

	/// <summary>
	/// Native ints are cast straight to this enum, so an unlisted native value still arrives as its
	/// raw number.
	/// </summary>
	public enum ResultCode
	{
		SUCCESS = 0x00,
		NOT_VALIDATED = -1,
		NOT_INITIALIZED = -2,
		FILE_ACCESS_ERROR = -3,
		MEMORY_ERROR = -4,
		INVALID_PARAMETER = -5,
		INVALID_CALLING = -6,
		DEVICE_ERROR = -7,
		OPERATION_ERROR = -8,
		OPERATION_LOCKED = -9,
		UNKNOWN_ERROR = -99
	};

	/// <summary>
	/// Each variant adds bit 0 to its base flag: 0x2 → 0x3, 0x20 → 0x21 and 0x40 → 0x41.
	/// </summary>
	public enum DETECT_FLAG
	{
		DETECTION_NONE = 0x0000,
		DETECTION_OCCLUSION_ENCLOSURE = 0x0002,
		DETECTION_OCCLUSION_ENVELOPE = 0x0003,
		DETECTION_HAND = 0x0004,
		DETECTION_MOUNTAIN = 0x0008,
		DETECTION_SHAPE_MARK = 0x0010,
		DETECTION_LIGHT_ENCLOSURE = 0x0020,
		DETECTION_LIGHT_ENVELOPE = 0x0021,
		DETECTION_COLOR_BLOCK = 0x0040,
		DETECTION_COLOR_BLOCK_ADAPTIVE = 0x0041,
		DETECTION_LIGHT_TRACKER = 0x0080,
	};

	/// <summary>
	/// Detection kinds the samples OR together into Config.detectionType: finger touch and the touch
	/// point tracker together make DETECTION_OCCLUSION_ENVELOPE.
	/// </summary>
	public enum DetectionType
	{
		FINGER_TOUCH = DETECT_FLAG.DETECTION_OCCLUSION_ENCLOSURE,
		/// <summary>
		/// 0x3 &amp; ~0x2 = 0x1, leaving only the bit that ENVELOPE adds to ENCLOSURE.
		/// </summary>
		TOUCH_POINT_TRACKER = DETECT_FLAG.DETECTION_OCCLUSION_ENVELOPE & ~DETECT_FLAG.DETECTION_OCCLUSION_ENCLOSURE,
		LIGHT_TRACKER = DETECT_FLAG.DETECTION_LIGHT_TRACKER,
	};
	/// <summary>
	/// Used as integer constants, cast to int inside SizeConst and array sizes.
	/// </summary>
	public enum MaxDataLength
	{
		MAX_DETECTOR_NUM = 16,
		MAX_OCCLUSION_CIRCLE_NUM = 128,
		MAX_FRAME_BUF_NUM = 8,
		MAX_PS3EYE_NUM = 4,
		MAX_SAME_COLOR_BLOCK_NUM = 6,
		MAX_BLOCK_COLOR_NUM = 5,
		COLOR_CALIB_POS_NUM = 5,
		SCANNED_TEXTURE_WIDTH = 1600,
		SCANNED_TEXTURE_HEIGHT = 1200,
		SKIN_TEXTURE_WIDTH = 1024,
		SKIN_TEXTURE_HEIGHT = 1024
	};

	public enum Device
	{
	    KINECT,
	    PS3Eye,
	    USBCAM
	};

	public enum Resolution
	{
		QVGA,
		VGA,
		KINECT_SIZE,
		HALF_HD,
		HD
	};
	
	public enum MONO_TYPE
	{
		TYPE_HAND,
		TYPE_MOUNTAIN,
		TYPE_CIRCLE,
		TYPE_TRIANGLE,
		TYPE_QUADRANGLE
	};

	public enum RunningMode
	{
		PASSIVE,
		ACTIVE
	};

	public struct V2
	{
		public float   x, y;
	};

	public struct V3
	{
		public float   x, y, z;
	};

	/// <summary>
	/// Mirrors the single uint that CreateImageProcessor writes through its pointer argument.
	/// </summary>
	public struct Handle
	{
		public uint h;
	};

	//
	//	detection results
	//
	[StructLayout(LayoutKind.Sequential)]
	public struct Result
	{
		public int				 frameDelay;
		/// <summary>
		/// Each array is laid out inline with exactly 16 elements. One Object is 44 bytes: three
		/// 12-byte V3 values plus two ints.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=(int)MaxDataLength.MAX_DETECTOR_NUM)] public Object[] tools;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=(int)MaxDataLength.MAX_DETECTOR_NUM  )] public Object[] terrains;
		public int			  toolNum;
		public int			  terrainNum;
	};

    [StructLayout(LayoutKind.Sequential)]
    public struct OcclusionResult
    {
        public int frameDelay;
        /// <summary>
        /// 128 inline Circles of 16 bytes each (three floats plus an int).
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)MaxDataLength.MAX_OCCLUSION_CIRCLE_NUM)] public Circle[] envelope;
        public int envelopeNum;
    };

	[StructLayout(LayoutKind.Sequential)]
    public struct BufferedOcclusionResult
    {
        public int frameNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)MaxDataLength.MAX_FRAME_BUF_NUM)] public OcclusionResult[] oclusionResult;
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct CameraProperty
    {
	    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public char [] fourcc;
	    public int   autoGain;
	    public int   autoExposure;
	    public int   autoWhiteBalance;
	    public float gain;
	    public float exposure;
	    public float whiteBalanceBlue;
	    public float whiteBalanceRed;
	    public float whiteBalanceGreen;
	    public float brightness;
	    public float contrast;
	    public float saturation;
	    public float hue;
	    public float sharpness;
	    public float gamma;
		
		public float 	focus;
		public float 	autoFocus;
		public int		hFlip;
		public int		vFlip;
	};

	public struct Circle
	{
		public float   x,y,r;
		public int	   idx;
	};

	public struct ScannedData
	{
		public int	templateIdx;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
		public V2[] corners;
	};

	public struct ScannedTexture
	{
		public int	templateIdx;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
		public V2[] corners;
		/// <summary>
		/// The inline size is 1600 × 1200 × 4 = 7,680,000 bytes.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=(int)MaxDataLength.SCANNED_TEXTURE_WIDTH * (int)MaxDataLength.SCANNED_TEXTURE_HEIGHT * 4)]
		public byte[]	data;
	};

	public struct SkinTexture
	{
		/// <summary>
		/// The inline size is 1024 × 1024 × 4 = 4,194,304 bytes.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=(int)MaxDataLength.SKIN_TEXTURE_WIDTH * (int)MaxDataLength.SKIN_TEXTURE_HEIGHT * 4)]
		public byte[]	data;
	};


	[StructLayout(LayoutKind.Sequential)]
	public struct Object
	{
	    public V3  pos;
	    public V3  direction;
	    public V3  scale;
	    public int type;
	    public int index;
	};

	//
	//	configuration
	//
	[StructLayout(LayoutKind.Sequential)]
	public struct Config
	{
	    public uint detectionType;
	    /// <summary>
	    /// The four ushorts pack into 8 bytes, so blockHeightThreshold lands at offset 12 and the
	    /// whole struct is 88 bytes. The field order must follow the native layout because
	    /// marshalling is sequential.
	    /// </summary>
	    public ushort physicalNear;
	    public ushort physicalFar;
	    public ushort sandNear;
	    public ushort sandFar;
	    public uint blockHeightThreshold;
	    // occlusion
	    public uint occlusionRadius;
	    public uint occlusionMinTexLength;
	    public uint occlusionThreshold;
	    // light tracker
	    public uint lightRadius;
	    public uint lightMinTexLength;
	    public uint lightThreshold;
	    // keystone correction
	    public KeystoneCorrection kc;
	    public uint showDebugWindow;
        public int flip;
        public int rotate;  
	};

	[StructLayout(LayoutKind.Sequential)]
	public struct KeystoneCorrection
	{
	    /// <summary>
	    /// The whole struct is 36 bytes, an int plus four V2 corners; it is embedded inline in
	    /// Config and also passed on its own to DetectKC.
	    /// </summary>
	    public int effective;
	    [MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
		public V2 [] corners;
	};


#region COLOR_BLOCK functions

	/// <summary>
	/// The same constant sizes both the GetResult loop and the ByValArray, so the array length
	/// always matches SizeConst.
	/// </summary>
	private const int COLOR_BLOCK_RESULT_NUM = 60;
		
	public enum ColorType
	{
		UNKNOWN = -1,
		RED,
		GREEN,
		BLUE,
		YELLOW,
		VIOLET,
		WHITE,
		BLACK
	};
	
	[StructLayout(LayoutKind.Sequential)]
	public struct ColorHSI
	{
		public float h,s,i;
	};

	[StructLayout(LayoutKind.Sequential)]
	public struct ColorBlock
	{
	    public V2 npos;
	    public V2 depthPos;
	    public V2 colorPos;
	    public float rotateAngle;
	    public int colorType;
	    /// <summary>
	    /// GetResult presets this field to -1 in every item before any native call.
	    /// </summary>
	    public int status;
	    public int ifchecked;
	    public int msec;
	    public ColorHSI hsi;
	};

	[StructLayout(LayoutKind.Sequential)]
	public struct ColorBlockResult
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=COLOR_BLOCK_RESULT_NUM)]
		public ColorBlock[] item;
	};

	[StructLayout(LayoutKind.Sequential)]
	public struct ColorCalibPos
	{
	    public int num;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=(int)MaxDataLength.COLOR_CALIB_POS_NUM)]
		public V2 [] nPos;
	}

#endregion
}
