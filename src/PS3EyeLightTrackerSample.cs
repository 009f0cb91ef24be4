using System;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// This sample app demonstrates basic usage of the tracking SDK with the Sony PS3 camera.
/// </summary>
public class PS3EyeLightTrackerSample : MonoBehaviour {
    private SandSDKWrapper.PS3EyeDetector m_detector;

    /// <summary>
    /// Initialize the tracking SDK and the PS3 camera.
    /// </summary>
    void Start()
    {
        // Call ValidateLib before initializing the detector.
        String sandkey = "YOUR_SAND_SDK_KEY";
        String udid = String.Empty;
        // Validation comes first in the startup order. The udid output is only logged here.
        SandSDKWrapper.ResultCode result = SandSDKWrapper.ValidateLib(sandkey, out udid);
        Debug.Log("ValidateLib:" + result + " udid:" + udid);

        //Initialize platform
        result = SandSDKWrapper.InitLib();
        Debug.Log("InitLib:" + result);

        //Initialize camera (driver)
        result = SandSDKWrapper.PS3EyeDetector.InitPS3eyeDriver();
        Debug.Log("InitLib:" + result);

        //Create PS3eye Detector
        SandSDKWrapper.Detector d;
        result = SandSDKWrapper.CreateDetector(SandSDKWrapper.Device.PS3Eye, SandSDKWrapper.RunningMode.ACTIVE, SandSDKWrapper.Resolution.VGA, out d);
        Debug.Log("CreateDetector:" + result + " handle:" + d.m_handle);
        // The cast throws InvalidCastException if the detector created for Device.PS3Eye is not a
        // PS3EyeDetector.
        m_detector = (SandSDKWrapper.PS3EyeDetector)d;

        //Setup detector configuration
        SandSDKWrapper.Config config;
        // Read the current config before editing it, so fields not set below keep their values
        // when SetConfig writes the whole struct back.
        m_detector.GetConfig(out config);
        config.detectionType = (uint)SandSDKWrapper.DetectionType.LIGHT_TRACKER;
        config.lightMinTexLength = 20;
        config.lightThreshold = 225;
        config.kc.effective = 1;	//keystone correction
        // The four corners span the full 0..1 range. Indices 0 and 1 hold the y=0 pair, and 2 and
        // 3 hold the y=1 pair, with x going 0 then 1 in each pair.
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
        result = m_detector.Run(SandSDKWrapper.Resolution.VGA, 60, String.Empty);
        Debug.Log("Run:" + result);

        //Setup camera properties
        SandSDKWrapper.CameraProperty camProps;
        // This is the same read-modify-write pattern as the config, so only hFlip and gain change.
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
    void Update() {
        SandSDKWrapper.BufferedOcclusionResult buffer;
        // Update runs every frame and relies on Start having assigned m_detector.
        SandSDKWrapper.ResultCode result = m_detector.GeBufferedOcclusionResults(out buffer);
        Debug.Log("GeBufferedOcclusionResults:" + result + " frames:" + buffer.frameNum);
        // The outer loop runs frameNum times and the inner loop runs envelopeNum times for each
        // frame. With zero frames, only the count line above is logged.
        for (int n = 0; n < buffer.frameNum; ++n) {
            Debug.Log("result:" + buffer.oclusionResult[n].envelopeNum);
            for (int i = 0; i < buffer.oclusionResult[n].envelopeNum; ++i) {
                Debug.Log("result[]:" + buffer.oclusionResult[n].envelope[i].idx + "," + buffer.oclusionResult[n].envelope[i].x + "," + buffer.oclusionResult[n].envelope[i].y);
            }
        }
    }
}
