using System;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// This sample app demonstrates basic usage of the tracking SDK with the Sony PS3 camera.
/// </summary>
public class PS3EyeSample : MonoBehaviour {
    private SandSDKWrapper.PS3EyeDetector m_detector;

    /// <summary>
    /// Initialize the tracking SDK and the PS3 camera.
    /// </summary>
    void Start()
    {
        // Call ValidateLib before initializing the detector.
        String sandkey = "YOUR_SAND_SDK_KEY";
        String udid = String.Empty;
        SandSDKWrapper.ResultCode result = SandSDKWrapper.ValidateLib(sandkey, out udid);
        Debug.Log("ValidateLib:" + result + " udid:" + udid);

        //Initialize platform
        result =  SandSDKWrapper.InitLib();
        Debug.Log("InitLib:" + result);

        //Initialize camera (driver)
        result = SandSDKWrapper.PS3EyeDetector.InitPS3eyeDriver();
        Debug.Log("InitLib:" + result);

        //Create PS3eye Detector
        SandSDKWrapper.Detector d;
        // The detector is created with QVGA, and Run below is also given QVGA.
        result = SandSDKWrapper.CreateDetector(SandSDKWrapper.Device.PS3Eye, SandSDKWrapper.RunningMode.ACTIVE, SandSDKWrapper.Resolution.QVGA, out d);
        Debug.Log("CreateDetector:" + result + " handle:" + d.m_handle);
        m_detector = (SandSDKWrapper.PS3EyeDetector)d;

        //Setup detector configuration
        SandSDKWrapper.Config config;
        // Read the current config first, so unchanged fields survive the SetConfig write-back.
        m_detector.GetConfig(out config);
        // The OR joins both detection flags into one bitmask, so both kinds are requested
        // together.
        config.detectionType = (uint)SandSDKWrapper.DetectionType.FINGER_TOUCH | (uint)SandSDKWrapper.DetectionType.TOUCH_POINT_TRACKER;
        config.occlusionRadius = 10;
        config.kc.effective = 1;	//keystone correction
        // The corners span the full 0..1 range. Indices 0 and 1 are the y=0 pair and 2 and 3 are
        // the y=1 pair.
        config.kc.corners[0].x = 0;
        config.kc.corners[0].y = 0;
        config.kc.corners[1].x = 1;
        config.kc.corners[1].y = 0;
        config.kc.corners[2].x = 0;
        config.kc.corners[2].y = 1;
        config.kc.corners[3].x = 1;
        config.kc.corners[3].y = 1;
        config.showDebugWindow = 1;
        result = m_detector.SetConfig(config);
        Debug.Log("SetConfig:" + result);

        //Run detector
        result = m_detector.Run(SandSDKWrapper.Resolution.QVGA, 187, String.Empty);
        Debug.Log("Run:" + result);

        //Setup camera properties
        SandSDKWrapper.CameraProperty camProps;
        // Only hFlip and gain are changed before the properties are written back.
        result = m_detector.GetCamProperties(out camProps, true); 
        Debug.Log("GetCamProperties:" + result);
        camProps.hFlip = 1;
        camProps.gain = 20;
        result = m_detector.SetCamProperties(camProps);
        Debug.Log("SetCamProperties:" + result);
    }

    /// <summary>
    /// Retreieve tracker results from SDK per frame.
    /// </summary>
    void Update () {
        SandSDKWrapper.BufferedOcclusionResult buffer;
        // This call relies on Start having assigned m_detector.
        SandSDKWrapper.ResultCode result = m_detector.GeBufferedOcclusionResults(out buffer);
        Debug.Log("GeBufferedOcclusionResults:"+result+" frames:"+buffer.frameNum);
        // The loops are bounded by frameNum and then envelopeNum per frame. Only x and y are
        // logged for each envelope.
        for (int n = 0; n < buffer.frameNum; ++n) {
            Debug.Log("result:" + buffer.oclusionResult[n].envelopeNum);
            for (int i = 0; i < buffer.oclusionResult[n].envelopeNum; ++i) {
                Debug.Log("result[]:" + buffer.oclusionResult[n].envelope[i].x + "," + buffer.oclusionResult[n].envelope[i].y);
            }
        }
    }
}
