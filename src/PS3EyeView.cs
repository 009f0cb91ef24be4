/*
 * Each frame, finds the PS3EyeDocument on "Main Camera" again and shows the texture of the camera
 * selected in UIPS3Eye on this object's material, or null when there are no cameras.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using OpenCVForUnity;

public class PS3EyeView : MonoBehaviour
{
    private PS3EyeDocument _PS3EyeManager;
    private UIPS3Eye ps3eyeSettings;

    void Start()
    {
        ps3eyeSettings = GameObject.Find("MainCanvas").GetComponent<UIPS3Eye>();
    }

    void Update()
    {
        _PS3EyeManager = GameObject.Find("Main Camera").GetComponent<PS3EyeDocument>();
        if (_PS3EyeManager == null)
            return;
        
        gameObject.GetComponent<Renderer>().material.mainTexture = _PS3EyeManager.GetPS3EyeTexture(ps3eyeSettings.GetSelectedCameraIndex());
    }
}
