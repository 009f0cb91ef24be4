/*
 * Runs the Kinect calibration panel: it loads a saved Settings object from settings.json on Start,
 * pushes its values into the sliders, toggles and label-buttons, and then wires their handlers.
 * Each frame, Update shows or hides the panel and enables or disables its controls based on the
 * sensor device, canvas visibility, depth texture and map mode, then turns left-mouse drags into
 * either a pan offset or a marked map rectangle. Other components read the results through the Get
 * methods. Settings are written back to disk on application quit, or when the scene named
 * "MainScene" unloads.
 */
using DG.Tweening;
using System.IO;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIKinect : MonoBehaviour
{
    /// <summary>
    /// Serializable so JsonUtility can round-trip it. A fresh instance holds the defaults that
    /// OnButtonResetClick and a missing settings file fall back to.
    /// </summary>
    [System.Serializable]
    public class Settings
    {
        /// <summary>
        /// Capture distances are shown in the labels as millimetres and handed out as ushort by the
        /// getters.
        /// </summary>
        public float minCaptureDistance = 500;
        public float maxCaptureDistance = 4000;
        public float topomapZoomValue = 0f;
        public bool flipUpDown = false;
        public bool flipLeftRight = false;
        public float moveX = 0f;
        public float moveY = 0f;
        /// <summary>
        /// Rect.zero means no map area has been marked yet; Update fills it in texture pixel units
        /// while marking.
        /// </summary>
        public Rect mapRect = Rect.zero;
    }
    GameObject objCanvas;
    GameObject objDropDownMode; //模式选择下拉菜单
    GameObject objKinectPanel; //Kinect设置窗口
    GameObject objSliderMin;
    GameObject objSliderMax;
    GameObject objSliderZoom;
    GameObject objToggleUpDown;
    GameObject objToggleLeftRight;
    GameObject objInputFieldMin;
    GameObject objInputFieldMax;
    GameObject objInputFieldZoom;
    GameObject objButtonReset;
    GameObject objButtonOK;
    GameObject objButtonMarkMap;

    /// <summary>
    /// Single shared state object: the UI handlers write it, Update writes the pan and rect, the
    /// getters read it, and it is saved on quit. It is replaced wholesale on reset.
    /// </summary>
    Settings settingsInstance;
    /// <summary>
    /// Screen position where the current drag started. In pan mode it is moved forward every frame,
    /// so each frame adds only that frame's motion.
    /// </summary>
    Vector3 dragOrigin;
    bool isDragging = false;
    bool isMarkingMap = false;

    /// <summary>
    /// Only used as the lower floor for the max slider (500 + 10 = 510 minimum).
    /// </summary>
    float minReliableDistance = 500f;
    /// <summary>
    /// Only used as the upper cap for the min slider (4000 - 10 = 3990 maximum).
    /// </summary>
    float maxReliableDistance = 4000f;
    /// <summary>
    /// Smallest allowed gap between the min and max capture distances. Both slider handlers enforce
    /// it.
    /// </summary>
    float minimumCaptureDistanceBetween = 10f;
    /// <summary>
    /// The cast drops the fractional part, so a slider value of 812.7 is returned as 812.
    /// </summary>
    public ushort GetMinCaptureDistance()
    {
        return (ushort)settingsInstance.minCaptureDistance;
    }
    public ushort GetMaxCaptureDistance()
    {
        return (ushort)settingsInstance.maxCaptureDistance;
    }
    public float GetTopomapZoomValue()
    {
        return settingsInstance.topomapZoomValue;
    }
    public float GetMoveX()
    {
        return settingsInstance.moveX;
    }
    public float GetMoveY()
    {
        return settingsInstance.moveY;
    }
    /// <summary>
    /// Returned as a sign multiplier rather than a bool: -1 when flipped, 1 otherwise.
    /// </summary>
    public int GetFlipUpDown()
    {
        if (settingsInstance.flipUpDown)
        {
            return -1;
        }
        else
        {
            return 1;
        }
    }
    public int GetFlipLeftRight()
    {
        if (settingsInstance.flipLeftRight)
        {
            return -1;
        }
        else
        {
            return 1;
        }
    }
    public Rect GetMapRect()
    {
        return settingsInstance.mapRect;
    }
    public bool GetIsMarkingMap()
    {
        return isMarkingMap;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Subscribed here and removed in OnApplicationQuit, so settings also get saved when
        // MainScene unloads without the app quitting.
        UnityEngine.SceneManagement.SceneManager.sceneUnloaded += OnSceneUnloaded;
        objCanvas = GameObject.Find("MainCanvas");

        objDropDownMode = GameObject.Find("DropdownMode");
        objKinectPanel = GameObject.Find("PanelKinect");
        // GameObject.Find only returns active objects, so PanelKinect and its children must be
        // active when Start runs. Otherwise these stay null and the GetComponent calls below
        // throw.
        objSliderMin = GameObject.Find("PanelKinect/SliderMin");
        objSliderMax = GameObject.Find("PanelKinect/SliderMax");
        objSliderZoom = GameObject.Find("PanelKinect/SliderZoom");
        objToggleUpDown = GameObject.Find("PanelKinect/ToggleUpDown");
        objToggleLeftRight = GameObject.Find("PanelKinect/ToggleLeftRight");
        objInputFieldMin = GameObject.Find("PanelKinect/InputFieldMin");
        objInputFieldMax = GameObject.Find("PanelKinect/InputFieldMax");
        objInputFieldZoom = GameObject.Find("PanelKinect/InputFieldZoom");
        objButtonReset = GameObject.Find("PanelKinect/ButtonReset");
        objButtonOK = GameObject.Find("PanelKinect/ButtonOK");
        objButtonMarkMap = GameObject.Find("PanelKinect/ButtonMarkMap");

        // Settings must be loaded before the controls below are set from them.
        settingsInstance = ReadSettings();

        // Listeners are removed before assigning the stored values and re-added afterwards.
        // Otherwise setting Slider.value would fire the handlers, which read both sliders while
        // one is still unset and could clamp the loaded values.
        objSliderMin.GetComponent<Slider>().onValueChanged.RemoveAllListeners();
        objSliderMax.GetComponent<Slider>().onValueChanged.RemoveAllListeners();
        objSliderMin.GetComponent<Slider>().value = settingsInstance.minCaptureDistance;
        objSliderMax.GetComponent<Slider>().value = settingsInstance.maxCaptureDistance;
        objSliderMin.GetComponent<Slider>().onValueChanged.AddListener( (float a) => { OnSliderMinValueChanged(); } );
        objSliderMax.GetComponent<Slider>().onValueChanged.AddListener( (float a) => { OnSliderMaxValueChanged(); } );
        // The InputField objects are used as buttons with a child Text label, not as editable
        // fields.
        objInputFieldMin.GetComponentInChildren<Text>().text = "设备距沙盘顶部高度：\n" + settingsInstance.minCaptureDistance.ToString() + "毫米";
        objInputFieldMax.GetComponentInChildren<Text>().text = "设备距沙盘底部高度：\n" + settingsInstance.maxCaptureDistance.ToString() + "毫米";

        objSliderZoom.GetComponent<Slider>().onValueChanged.RemoveAllListeners();
        objSliderZoom.GetComponent<Slider>().value = settingsInstance.topomapZoomValue;
        objSliderZoom.GetComponent<Slider>().onValueChanged.AddListener( (float a) => { OnSliderZoomValueChanged(); } );
        objInputFieldZoom.GetComponentInChildren<Text>().text = "缩放参数\n" + settingsInstance.topomapZoomValue.ToString();
        objInputFieldZoom.GetComponent<Button>().onClick.RemoveAllListeners();
        // Clicking the zoom label resets zoom to 0 (see OnButtonZoomClick).
        objInputFieldZoom.GetComponent<Button>().onClick.AddListener(() => { OnButtonZoomClick(); } );

        objToggleUpDown.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        objToggleUpDown.GetComponent<Toggle>().isOn = settingsInstance.flipUpDown;
        objToggleUpDown.GetComponent<Toggle>().onValueChanged.AddListener( (bool a) => { OnToggleUpDownValueChanged(); } );
        objToggleLeftRight.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        objToggleLeftRight.GetComponent<Toggle>().isOn = settingsInstance.flipLeftRight;
        objToggleLeftRight.GetComponent<Toggle>().onValueChanged.AddListener( (bool a) => { OnToggleLeftRightValueChanged(); } );

        objButtonReset.GetComponent<Button>().onClick.RemoveAllListeners();
        objButtonReset.GetComponent<Button>().onClick.AddListener(() => { OnButtonResetClick(); } );

        objButtonOK.GetComponent<Button>().onClick.RemoveAllListeners();
        objButtonOK.GetComponent<Button>().onClick.AddListener(() => { OnButtonOKClick(); } );

        objButtonMarkMap.GetComponent<Button>().onClick.RemoveAllListeners();
        objButtonMarkMap.GetComponent<Button>().onClick.AddListener(() => { OnButtonMarkMapClick(); } );
    }

    // Update is called once per frame
    void Update()
    {
        // Everything below runs only when the selected sensor is KINECTV2 and the main canvas is
        // visible (alpha not 0). Otherwise the panel and the mouse input are left untouched.
        if (objCanvas.GetComponent<UIMain>().GetSensorDevice() == (int)UIMain.SENSOR_DEVICES.KINECTV2 && objCanvas.GetComponent<CanvasGroup>().alpha != 0)
        {
            // While marking a map, the panel is hidden and the mode dropdown is locked, so mouse
            // drags go to the output view instead of the UI.
            if (isMarkingMap)
            {
                objDropDownMode.GetComponent<Dropdown>().interactable = false;
                objKinectPanel.SetActive(false);
            }
            else
            {
                objDropDownMode.GetComponent<Dropdown>().interactable = true;
                objKinectPanel.SetActive(true);
            }

            // Controls are disabled until a depth texture exists and the map mode is REALSAND.
            // Dragging is also only processed in that state. ButtonOK is in neither list, so its
            // interactable state is never changed here.
            if (GameObject.Find("Main Camera").GetComponent<DepthDocument>().GetDepthTexture() == null ||
                objCanvas.GetComponent<UIMain>().GetMapMode() != (int)UIMain.MAP_MODE.REALSAND)
            {
                objSliderMin.GetComponent<Slider>().interactable = false;
                objSliderMax.GetComponent<Slider>().interactable = false;
                objSliderZoom.GetComponent<Slider>().interactable = false;
                objToggleUpDown.GetComponent<Toggle>().interactable = false;
                objToggleLeftRight.GetComponent<Toggle>().interactable = false;
                objInputFieldMin.GetComponent<Button>().interactable = false;
                objInputFieldMax.GetComponent<Button>().interactable = false;
                objInputFieldZoom.GetComponent<Button>().interactable = false;
                objButtonReset.GetComponent<Button>().interactable = false;
                objButtonMarkMap.GetComponent<Button>().interactable = false;
            }
            else
            {
                objSliderMin.GetComponent<Slider>().interactable = true;
                objSliderMax.GetComponent<Slider>().interactable = true;
                objSliderZoom.GetComponent<Slider>().interactable = true;
                objToggleUpDown.GetComponent<Toggle>().interactable = true;
                objToggleLeftRight.GetComponent<Toggle>().interactable = true;
                objInputFieldMin.GetComponent<Button>().interactable = true;
                objInputFieldMax.GetComponent<Button>().interactable = true;
                objInputFieldZoom.GetComponent<Button>().interactable = true;
                objButtonReset.GetComponent<Button>().interactable = true;
                objButtonMarkMap.GetComponent<Button>().interactable = true;

                //MOVE   
                if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
                {
                    isDragging = true;
                    dragOrigin = Input.mousePosition;
                }
                if (Input.GetMouseButton(0) && isDragging)
                {
                    if (isMarkingMap)
                    {
                        // Rays use the camera position with the screen-ray direction, and a
                        // 10000-unit range. A miss leaves the hit collider null, and the step is
                        // skipped.
                        Camera camera = GameObject.Find("OutputCamera").GetComponent<Camera>();
                        RaycastHit hit1;
                        Ray ray1 = camera.ScreenPointToRay(dragOrigin);
                        Physics.Raycast(camera.transform.position, ray1.direction, out hit1, 10000);
                        RaycastHit hit2;
                        Ray ray2 = camera.ScreenPointToRay(Input.mousePosition);
                        Physics.Raycast(camera.transform.position, ray2.direction, out hit2, 10000);
                        if (hit1.collider && hit2.collider)
                        {
                            // Texture size comes from the object hit by the drag origin; it scales
                            // the normalized position into pixel coordinates.
                            int textureX = hit1.collider.gameObject.GetComponent<Renderer>().material.mainTexture.width;
                            int textureY = hit1.collider.gameObject.GetComponent<Renderer>().material.mainTexture.height;
                            GameObject objOutputView = GameObject.Find("OutputView");
                            GameObject objOutputViewTL = GameObject.Find("OutputViewTL");
                            GameObject objOutputViewBR = GameObject.Find("OutputViewBR");
                            
                            // Inverting the scale, then applying inverse rotation and subtraction,
                            // is a manual world-to-local transform into OutputView space (ignoring
                            // parent transforms). It is applied alike to the TL and BR markers and
                            // to both hit points.
                            Vector3 outputViewScale = objOutputView.transform.localScale;
                            outputViewScale = new Vector3(1/outputViewScale.x,1/outputViewScale.y,1/outputViewScale.z);
                            Vector3 outputViewTL = Vector3.Scale(Quaternion.Inverse(objOutputView.transform.rotation) * (objOutputViewTL.transform.position-objOutputView.transform.position), outputViewScale);
                            Vector3 outputViewBR = Vector3.Scale(Quaternion.Inverse(objOutputView.transform.rotation) * (objOutputViewBR.transform.position-objOutputView.transform.position), outputViewScale);
                             
                            Vector3 pointHit1Relative = Vector3.Scale(Quaternion.Inverse(objOutputView.transform.rotation) * (hit1.point-objOutputView.transform.position), outputViewScale);
                            Vector3 pointHit2Relative = Vector3.Scale(Quaternion.Inverse(objOutputView.transform.rotation) * (hit2.point-objOutputView.transform.position), outputViewScale);

                            // Each coordinate is normalized between the TL and BR markers,
                            // multiplied by texture size and divided by the UIMain scale factor.
                            // For example, a hit halfway between TL and BR on a 512-wide texture
                            // with scale factor 2 gives 0.5 * 512 / 2 = 128.
                            float x1 = (pointHit1Relative.x-outputViewTL.x)/(outputViewBR.x-outputViewTL.x)*textureX/objCanvas.GetComponent<UIMain>().GetScaleFactor();
                            float x2 = (pointHit2Relative.x-outputViewTL.x)/(outputViewBR.x-outputViewTL.x)*textureX/objCanvas.GetComponent<UIMain>().GetScaleFactor();
                            float y1 = (pointHit1Relative.y-outputViewTL.y)/(outputViewBR.y-outputViewTL.y)*textureY/objCanvas.GetComponent<UIMain>().GetScaleFactor();
                            float y2 = (pointHit2Relative.y-outputViewTL.y)/(outputViewBR.y-outputViewTL.y)*textureY/objCanvas.GetComponent<UIMain>().GetScaleFactor();
                            Rect mapRect = new Rect{x=0f,y=0f,width=0f,height=0f};
                            // The rect corner is the smaller of the two corners, so dragging in
                            // any direction gives a non-negative width and height.
                            mapRect.x = x1 < x2 ? x1 : x2;
                            mapRect.y = y1 < y2 ? y1 : y2;
                            // The +1 counts both end pixels inclusively, e.g. x1 = 100, x2 = 130
                            // gives width 31.
                            mapRect.width = System.Math.Abs(x1-x2)+1;
                            mapRect.height = System.Math.Abs(y1-y2)+1;
                            // A drag with no horizontal movement (x1 == x2) would give width 1. It
                            // is set to 0 instead, so a plain click yields an empty rect rather
                            // than a one-pixel one.
                            if (mapRect.width == 1)
                            {
                                mapRect.width = 0;
                            }
                            if (mapRect.height == 1)
                            {
                                mapRect.height = 0;
                            }
                            // dragOrigin is not advanced while marking, so the rect always spans
                            // from the press point to the current mouse position.
                            settingsInstance.mapRect = mapRect;
                        }
                    }
                    else
                    {
                        Camera camera = GameObject.Find("OutputCamera").GetComponent<Camera>();
                        RaycastHit hit1;
                        Ray ray1 = camera.ScreenPointToRay(dragOrigin);
                        Physics.Raycast(camera.transform.position, ray1.direction, out hit1, 10000);
                        RaycastHit hit2;
                        Ray ray2 = camera.ScreenPointToRay(Input.mousePosition);
                        Physics.Raycast(camera.transform.position, ray2.direction, out hit2, 10000);
                        if (hit1.collider && hit2.collider)
                        {
                            // Pan uses world-space hit points directly, not the OutputView-local
                            // mapping used for marking.
                            float x1 = hit1.point.x;
                            float x2 = hit2.point.x;
                            float y1 = hit1.point.y;
                            float y2 = hit2.point.y;
                            // Offsets accumulate, e.g. hits at x = 0.2 then 0.5 add 0.3 to moveX.
                            settingsInstance.moveX += (x2-x1);
                            settingsInstance.moveY += (y2-y1);
                            // Resetting the origin makes the next frame measure from here, so
                            // motion is not added twice.
                            dragOrigin = Input.mousePosition;
                        }
                    }
                    
                }
                if (Input.GetMouseButtonUp(0) && isDragging)
                {
                    isDragging = false;
                }

                // Right-clicking outside the UI ends marking mode. The marked rect stays in the
                // settings, and the panel reappears on the next frame.
                if (Input.GetMouseButtonDown(1) && !EventSystem.current.IsPointerOverGameObject() && isMarkingMap)
                {
                    isMarkingMap = false;
                }
            }
        }
    }

    /// <summary>
    /// Both slider values are re-read, so whichever slider fired, the pair is validated together.
    /// Here min is capped at 3990, and if the gap drops below 10, max is pushed up. For example,
    /// min 3000 with max 3005 gives max 3010.
    /// </summary>
    public void OnSliderMinValueChanged()
    {
        settingsInstance.minCaptureDistance = objSliderMin.GetComponent<Slider>().value;
        settingsInstance.maxCaptureDistance = objSliderMax.GetComponent<Slider>().value;
        if (settingsInstance.minCaptureDistance > maxReliableDistance-minimumCaptureDistanceBetween)
        {
            settingsInstance.minCaptureDistance = maxReliableDistance-minimumCaptureDistanceBetween;
        }
        if (settingsInstance.maxCaptureDistance-settingsInstance.minCaptureDistance < minimumCaptureDistanceBetween)
        {
            settingsInstance.maxCaptureDistance = settingsInstance.minCaptureDistance+minimumCaptureDistanceBetween;
        }
        // Listeners stay attached here, so writing a changed max back can fire
        // OnSliderMaxValueChanged. That handler reads the already-adjusted pair.
        objSliderMin.GetComponent<Slider>().value = settingsInstance.minCaptureDistance;
        objSliderMax.GetComponent<Slider>().value = settingsInstance.maxCaptureDistance;
        objInputFieldMin.GetComponentInChildren<Text>().text = "设备距沙盘顶部高度：\n" + settingsInstance.minCaptureDistance.ToString() + "毫米";
        objInputFieldMax.GetComponentInChildren<Text>().text = "设备距沙盘底部高度：\n" + settingsInstance.maxCaptureDistance.ToString() + "毫米";
    }
    /// <summary>
    /// Mirror of the min handler. Max is floored at 510, and if the gap drops below 10, min is
    /// pulled down. For example, max 2000 with min 1995 gives min 1990.
    /// </summary>
    public void OnSliderMaxValueChanged()
    {
        settingsInstance.minCaptureDistance = objSliderMin.GetComponent<Slider>().value;
        settingsInstance.maxCaptureDistance = objSliderMax.GetComponent<Slider>().value;
        if (settingsInstance.maxCaptureDistance < minReliableDistance+minimumCaptureDistanceBetween)
        {
            settingsInstance.maxCaptureDistance = minReliableDistance+minimumCaptureDistanceBetween;
        }
        if (settingsInstance.maxCaptureDistance-settingsInstance.minCaptureDistance < minimumCaptureDistanceBetween)
        {
            settingsInstance.minCaptureDistance = settingsInstance.maxCaptureDistance-minimumCaptureDistanceBetween;
        }
        objSliderMin.GetComponent<Slider>().value = settingsInstance.minCaptureDistance;
        objSliderMax.GetComponent<Slider>().value = settingsInstance.maxCaptureDistance;
        objInputFieldMin.GetComponentInChildren<Text>().text = "设备距沙盘顶部高度：\n" + settingsInstance.minCaptureDistance.ToString() + "毫米";
        objInputFieldMax.GetComponentInChildren<Text>().text = "设备距沙盘底部高度：\n" + settingsInstance.maxCaptureDistance.ToString() + "毫米";
    }
    public void OnSliderZoomValueChanged()
    {
        settingsInstance.topomapZoomValue = objSliderZoom.GetComponent<Slider>().value;
        objInputFieldZoom.GetComponentInChildren<Text>().text = "缩放参数\n" + settingsInstance.topomapZoomValue.ToString();
    }
    public void OnToggleUpDownValueChanged()
    {
        settingsInstance.flipUpDown = objToggleUpDown.GetComponent<Toggle>().isOn;
    }
    public void OnToggleLeftRightValueChanged()
    {
        settingsInstance.flipLeftRight = objToggleLeftRight.GetComponent<Toggle>().isOn;
    }
    /// <summary>
    /// Replaces the whole settings object with defaults, which also zeroes moveX, moveY and
    /// mapRect. Controls are refreshed with their listeners detached, so the handlers cannot
    /// overwrite the new defaults. isMarkingMap is not changed.
    /// </summary>
    public void OnButtonResetClick()
    {
        settingsInstance = new Settings();
        objSliderMin.GetComponent<Slider>().onValueChanged.RemoveAllListeners();
        objSliderMax.GetComponent<Slider>().onValueChanged.RemoveAllListeners();
        objSliderMin.GetComponent<Slider>().value = settingsInstance.minCaptureDistance;
        objSliderMax.GetComponent<Slider>().value = settingsInstance.maxCaptureDistance;
        objSliderMin.GetComponent<Slider>().onValueChanged.AddListener( (float a) => { OnSliderMinValueChanged(); } );
        objSliderMax.GetComponent<Slider>().onValueChanged.AddListener( (float a) => { OnSliderMaxValueChanged(); } );
        objInputFieldMin.GetComponentInChildren<Text>().text = "设备距沙盘顶部高度：\n" + settingsInstance.minCaptureDistance.ToString() + "毫米";
        objInputFieldMax.GetComponentInChildren<Text>().text = "设备距沙盘底部高度：\n" + settingsInstance.maxCaptureDistance.ToString() + "毫米";
        objSliderZoom.GetComponent<Slider>().onValueChanged.RemoveAllListeners();
        objSliderZoom.GetComponent<Slider>().value = settingsInstance.topomapZoomValue;
        objSliderZoom.GetComponent<Slider>().onValueChanged.AddListener( (float a) => { OnSliderZoomValueChanged(); } );
        objInputFieldZoom.GetComponentInChildren<Text>().text = "缩放参数\n" + settingsInstance.topomapZoomValue.ToString();
        objToggleUpDown.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        objToggleUpDown.GetComponent<Toggle>().isOn = settingsInstance.flipUpDown;
        objToggleUpDown.GetComponent<Toggle>().onValueChanged.AddListener( (bool a) => { OnToggleUpDownValueChanged(); } );
        objToggleLeftRight.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        objToggleLeftRight.GetComponent<Toggle>().isOn = settingsInstance.flipLeftRight;
        objToggleLeftRight.GetComponent<Toggle>().onValueChanged.AddListener( (bool a) => { OnToggleLeftRightValueChanged(); } );
    }
    /// <summary>
    /// Only hands control to UIMain.TimeoutUI. Settings are not saved here.
    /// </summary>
    public void OnButtonOKClick()
    {
        objCanvas.GetComponent<UIMain>().TimeoutUI();
    }
    /// <summary>
    /// Resets only the zoom value; the other settings keep their current values.
    /// </summary>
    public void OnButtonZoomClick()
    {
        settingsInstance.topomapZoomValue = 0;
        objSliderZoom.GetComponent<Slider>().onValueChanged.RemoveAllListeners();
        objSliderZoom.GetComponent<Slider>().value = settingsInstance.topomapZoomValue;
        objSliderZoom.GetComponent<Slider>().onValueChanged.AddListener( (float a) => { OnSliderZoomValueChanged(); } );
        objInputFieldZoom.GetComponentInChildren<Text>().text = "缩放参数\n" + settingsInstance.topomapZoomValue.ToString();
    }
    /// <summary>
    /// Takes effect on the next Update, which hides the panel and sends left-drags to rectangle
    /// marking until a right-click.
    /// </summary>
    public void OnButtonMarkMapClick()
    {
        isMarkingMap = true;
    }

    /// <summary>
    /// Also reached from OnSceneUnloaded. Since the handler is unsubscribed here, later unloads no
    /// longer save, and a later quit would simply overwrite the file again.
    /// </summary>
    void OnApplicationQuit()
    {
        WriteSettings(settingsInstance);
        UnityEngine.SceneManagement.SceneManager.sceneUnloaded -= OnSceneUnloaded;
    }

    void OnSceneUnloaded(Scene scene)
    {
        // Only the MainScene unload triggers a save; other scene unloads are ignored.
        if(scene.name == "MainScene")
            OnApplicationQuit();
        
    }
    private static void WriteSettings(Settings settings)
    {
        // convert to json, write to file
        string json = JsonUtility.ToJson(settings, true); // format on
        Debug.Log(json);
        string path = Application.persistentDataPath + "/settings.json";
        Debug.Log(path);
        // append is false, so each save replaces the file completely.
        StreamWriter writer = new StreamWriter(path, false);
        writer.WriteLine(json);
        writer.Close();
    }

    private static Settings ReadSettings()
    {
        // read file, convert from json
        string path = Application.persistentDataPath + "/settings.json";
        Debug.Log(path);
        Settings settings;
        // With no saved file, defaults from a new Settings are used, so a first run behaves the
        // same as after Reset.
        if (File.Exists(path))
        {
            StreamReader reader = new StreamReader(path);
            string json = reader.ReadToEnd();
            reader.Close();
            Debug.Log(json);
            settings = (Settings)JsonUtility.FromJson(json, typeof(Settings));
        }
        else
        {
            settings = new Settings();
        }
        return settings;
    }
}
