/*
 * Loads per-camera settings, shows them in a settings panel, lets the user edit them, and saves
 * them back as one JSON file per slot. Start reads sixteen saved slots and lines them up with the
 * devices that PS3EyeDocument reports by matching usbPath. It then wires every panel control to a
 * handler that writes into the slot chosen by selectedCameraIndex. Update gates the panel on
 * UIMain state, turns left-button drags over the output view into moveX/moveY offsets, and, while
 * a calibrate flag is set, turns a left click into one calibration corner. Other components read
 * the result through the Get* methods by slot index, and OnApplicationQuit, also run when
 * MainScene unloads, writes all slots back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.IO;
using UnityEngine.UI;

/// <summary>
/// Expects a scene holding MainCanvas (with UIMain and CanvasGroup), Main Camera (with
/// PS3EyeDocument), OutputCamera, OutputView with its OutputViewTL and OutputViewBR markers, and
/// SceneManagerCanvas (with AllSceneCtrl), all looked up by name.
/// </summary>
public class UIPS3Eye : MonoBehaviour
{
    // UI Instances
    GameObject objCanvas;
    /// <summary>
    /// Panel controls, each filled once in Start by GameObject.Find and then read again on every
    /// frame by Update.
    /// </summary>
    GameObject objDropDownMode;
    GameObject objPS3EyePanel;
    GameObject objDropDownPS3Eye;
    GameObject objDropdownCamLoc;
    GameObject objSliderZoom;
    GameObject objInputFieldZoom;
    GameObject objButtonReset;
    GameObject objButtonOK;
    GameObject objToggleAutoGain;
    GameObject objInputFieldGain;
    GameObject objToggleAutoWhiteBalance;
    GameObject objInputFieldExposure;
    GameObject objInputFieldSharpness;
    GameObject objInputFieldContrast;
    GameObject objInputFieldBrightness;
    GameObject objInputFieldHue;
    GameObject objInputFieldRedBalance;
    GameObject objInputFieldBlueBalance;
    GameObject objInputFieldGreenBalance;
    GameObject objToggleLeftRight;
    GameObject objToggleUpDown;
    GameObject objButtonRotate;
    GameObject objButtonCalibrateTL;
    GameObject objButtonCalibrateTR;
    GameObject objButtonCalibrateBL;
    GameObject objButtonCalibrateBR;

    // PS3Eye
    [System.Serializable]
    public class Settings
    {
        // Default Settings
        public string usbPath = string.Empty;
        /// <summary>
        /// Stores the option index chosen in DropdownCamLoc, not the option's label.
        /// </summary>
        public int cameraLocation = 0;

        // Default Topomap Setting
        public float topomapZoomValue = 0.0f;
        /// <summary>
        /// These are world-space offsets built up by dragging in Update. Each drag step adds the x
        /// and y difference between two raycast hit points, and Reset sets both back to 0.
        /// </summary>
        public float moveX = 0.0f;
        public float moveY = 0.0f;
        /// <summary>
        /// Calibration corners are kept in the hit texture's pixel units divided by UIMain's scale
        /// factor (see Update). The constructor starts them at the four corners of a width by
        /// height frame.
        /// </summary>
        public Vector2 tl;
        public Vector2 tr;
        public Vector2 bl;
        public Vector2 br;

        // PS3Eye Settings
        public int width = 640;
        /// <summary>
        /// Width and height are read only by the constructor and by the getters; no panel control
        /// changes them.
        /// </summary>
        public int height = 480;
        public bool autoGain = false;
        /// <summary>
        /// The input handlers hold gain and sharpness to 0..63. The other byte fields keep whatever
        /// value the byte cast yields.
        /// </summary>
        public byte gain = 20;
        public bool autoWhiteBalance = false;
        public byte exposure = 120;
        public byte sharpness = 0;
        public byte contrast = 37;
        public byte brightness = 20;
        public byte hue = 143;
        public byte redBalance = 128;
        public byte blueBalance = 128;
        public byte greenBalance = 128;
        public bool hFlip = false;
        public bool vFlip = false;
        /// <summary>
        /// Rotation step from 0 to 3, advanced one step per click by OnButtonRotateClick.
        /// </summary>
        public int rotate = 0;

        /// <summary>
        /// Field initializers run before this body, so the corners use 640 and 480: tl (0,0), tr
        /// (640,0), bl (0,480), br (640,480). Reset relies on this constructor to restore every
        /// field except usbPath.
        /// </summary>
        public Settings()
        {
            tl = new Vector2(0, 0);
            tr = new Vector2(width, 0);
            bl = new Vector2(0, height);
            br = new Vector2(width, height);
        }
    }
    // Transform
    private Settings[] settingsInstances;
    /// <summary>
    /// This is the position in settingsInstances of the slot that every handler edits. It is set
    /// from the PS3Eye dropdown's value, so it points at one of the connected cameras' slots.
    /// </summary>
    private int selectedCameraIndex = 0;
    /// <summary>
    /// Screen position where the current drag step began; Update moves it forward each time both
    /// rays hit.
    /// </summary>
    private Vector3 dragOrigin;
    private bool isDragging = false;
    /// <summary>
    /// The calibrate buttons set these flags, and only a right click clears all four together.
    /// While any of them is set, Update hides the panel.
    /// </summary>
    private bool isMarkingTL = false; // Do that you want to set top left corner position.
    private bool isMarkingTR = false; // Do that you want to set top right corner position.
    private bool isMarkingBL = false; // Do that you want to set bottom left corner position.
    private bool isMarkingBR = false; // Do that you want to set bottom right corner position.

    /// <summary>
    /// Returns the slot index the dropdown selects, for components that read the getters below.
    /// </summary>
    public int GetSelectedCameraIndex()
    {
        return this.selectedCameraIndex;
    }

    // Getter for ps3eye
    public float GetTopomapZoomValue(int i)
    {
        // Every getter indexes settingsInstances directly with no range check, so i must be below
        // its length. Positions 0..n-1 hold the connected cameras in the order GetDevices returned
        // them. Any later positions hold saved slots for cameras that are not connected.
        return this.settingsInstances[i].topomapZoomValue;
    }
    public float GetMoveX(int i)
    {
        return this.settingsInstances[i].moveX;
    }
    public float GetMoveY(int i)
    {
        return this.settingsInstances[i].moveY;
    }
    public Vector2 GetTL(int i)
    {
        return this.settingsInstances[i].tl;
    }
    public Vector2 GetTR(int i)
    {
        return this.settingsInstances[i].tr;
    }
    public Vector2 GetBL(int i)
    {
        return this.settingsInstances[i].bl;
    }
    public Vector2 GetBR(int i)
    {
        return this.settingsInstances[i].br;
    }
    public int GetWidth(int i)
    {
        return this.settingsInstances[i].width;
    }
    public int GetHeight(int i)
    {
        return this.settingsInstances[i].height;
    }
    public bool GetAutoGain(int i)
    {
        return this.settingsInstances[i].autoGain;
    }
    public byte GetGain(int i)
    {
        return this.settingsInstances[i].gain;
    }
    public bool GetAutoWhiteBalance(int i)
    {
        return this.settingsInstances[i].autoWhiteBalance;
    }
    public byte GetExposure(int i)
    {
        return this.settingsInstances[i].exposure;
    }
    public byte GetSharpness(int i)
    {
        return this.settingsInstances[i].sharpness;
    }
    public byte GetContrast(int i)
    {
        return this.settingsInstances[i].contrast;
    }
    public byte GetBrightness(int i)
    {
        return this.settingsInstances[i].brightness;
    }
    public byte GetHue(int i)
    {
        return this.settingsInstances[i].hue;
    }
    public byte GetRedBalance(int i)
    {
        return this.settingsInstances[i].redBalance;
    }
    public byte GetBlueBalance(int i)
    {
        return this.settingsInstances[i].blueBalance;
    }
    public byte GetGreenBalance(int i)
    {
        return this.settingsInstances[i].greenBalance;
    }
    public bool GetHFlip(int i)
    {
        return this.settingsInstances[i].hFlip;
    }
    public bool GetVFlip(int i)
    {
        return this.settingsInstances[i].vFlip;
    }
    public int GetRotate(int i)
    {
        return this.settingsInstances[i].rotate;
    }

    /// <summary>
    /// Builds settingsInstances before touching any control, because the control set-up below reads
    /// the selected slot. Update depends on the control fields filled here.
    /// </summary>
    void Start()
    {
        // Paired with the removal in OnApplicationQuit, so OnSceneUnloaded runs whenever a scene
        // unloads.
        SceneManager.sceneUnloaded += OnSceneUnloaded;

        // ReadSettings always returns sixteen slots, with default ones wherever no file exists.
        settingsInstances = ReadSettings();
        this.selectedCameraIndex = 0;

        // Listup a currently connected cam.
        string[] devicePath = GameObject.Find("Main Camera").GetComponent<PS3EyeDocument>().GetDevices();
        // Creates one fresh default Settings per reported device, keyed by its path.
        List<Settings> sl = new List<Settings>();
        for (int i = 0; i < devicePath.Length; i++)
        {
            Settings s = new Settings();
            // Removes NUL characters from the device path, so it compares equal with the stripped
            // path saved on an earlier run and shows cleanly in the dropdown label.
            s.usbPath = devicePath[i].Replace("\0", string.Empty);
            sl.Add(s);
        }

        // Load settings
        for (int i = 0; i < sl.Count; i++)
        {
            for (int j = 0; j < settingsInstances.Length; j++)
            {
                // When several saved slots carry the same path, the last one wins, because the
                // inner loop does not stop on a match. A device with no saved slot keeps its
                // defaults.
                if (sl[i].usbPath == settingsInstances[j].usbPath)
                {
                    // The slot takes the saved object itself, not a copy. This is what lets the
                    // padding loop below recognize it with Contains.
                    sl[i] = settingsInstances[j];
                }
            }
        }

        // Pads with the saved slots that no connected camera took, up to the saved-slot count, so
        // the array holds at least 16 entries. Example: 2 connected cameras give 2 matched slots
        // plus 14 others. Cameras that are not connected keep their settings.
        foreach (Settings s in settingsInstances)
        {
            // Settings does not override Equals, so Contains compares references, and a saved slot
            // already placed at a device position is skipped. The count check stops adding once
            // the list reaches the saved-slot count.
            if (sl.Count < settingsInstances.Length && !sl.Contains(s))
            {
                sl.Add(s);
            }
        }
        // Length is 16 when sixteen or fewer devices are connected, and equals the device count
        // otherwise.
        settingsInstances = sl.ToArray();

        // UI
        objCanvas = GameObject.Find("MainCanvas");
        // GameObject.Find returns only active objects, so the canvas, the panel and these controls
        // must be active when Start runs. The "PanelPS3Eye/..." form looks each control up as a
        // child of PanelPS3Eye.
        objDropDownMode = GameObject.Find("DropdownMode");
        objPS3EyePanel = GameObject.Find("PanelPS3Eye");
        objDropDownPS3Eye = GameObject.Find("PanelPS3Eye/DropdownPS3Eye");
        objDropdownCamLoc = GameObject.Find("PanelPS3Eye/DropdownCamLoc");
        objSliderZoom = GameObject.Find("PanelPS3Eye/SliderZoom");
        objToggleAutoGain = GameObject.Find("PanelPS3Eye/ToggleAutoGain");
        objInputFieldGain = GameObject.Find("PanelPS3Eye/InputFieldGain");
        objToggleAutoWhiteBalance = GameObject.Find("PanelPS3Eye/ToggleAutoWhiteBalance");
        objInputFieldExposure = GameObject.Find("PanelPS3Eye/InputFieldExposure");
        objInputFieldSharpness = GameObject.Find("PanelPS3Eye/InputFieldSharpness");
        objInputFieldContrast = GameObject.Find("PanelPS3Eye/InputFieldContrast");
        objInputFieldBrightness = GameObject.Find("PanelPS3Eye/InputFieldBrightness");
        objInputFieldHue = GameObject.Find("PanelPS3Eye/InputFieldHue");
        objInputFieldRedBalance = GameObject.Find("PanelPS3Eye/InputFieldRedBalance");
        objInputFieldBlueBalance = GameObject.Find("PanelPS3Eye/InputFieldBlueBalance");
        objInputFieldGreenBalance = GameObject.Find("PanelPS3Eye/InputFieldGreenBalance");
        objToggleUpDown = GameObject.Find("PanelPS3Eye/ToggleUpDown");
        objToggleLeftRight = GameObject.Find("PanelPS3Eye/ToggleLeftRight");
        objButtonRotate = GameObject.Find("PanelPS3Eye/ButtonRotate");
        objInputFieldZoom = GameObject.Find("PanelPS3Eye/InputFieldZoom");
        objButtonReset = GameObject.Find("PanelPS3Eye/ButtonReset");
        objButtonOK = GameObject.Find("PanelPS3Eye/ButtonOK");
        objButtonCalibrateTL = GameObject.Find("PanelPS3Eye/ButtonCalibrateTL");
        objButtonCalibrateTR = GameObject.Find("PanelPS3Eye/ButtonCalibrateTR");
        objButtonCalibrateBL = GameObject.Find("PanelPS3Eye/ButtonCalibrateBL");
        objButtonCalibrateBR = GameObject.Find("PanelPS3Eye/ButtonCalibrateBR");
        // Only the connected cameras' slots, the first n, get a dropdown entry. This keeps dropdown
        // positions 0..n-1 aligned with the first n slots.
        for (int i = 0; i < devicePath.Length; i++)
        {
            if (settingsInstances[i].usbPath != string.Empty)
            {
                // Each entry's label is a fixed caption followed by the stripped device path.
                objDropDownPS3Eye.GetComponent<Dropdown>().options.Add(new Dropdown.OptionData("摄像头 " + settingsInstances[i].usbPath));
            }
        }
        // Adding options through code does not redraw the caption, so RefreshShownValue updates it
        // for the current value.
        objDropDownPS3Eye.GetComponent<Dropdown>().RefreshShownValue();

        // Every control is refreshed in the same three steps: detach handlers, set the value,
        // reattach. Setting value, isOn or text from code raises onValueChanged, so without the
        // detach the handler would run during set-up and write back into the slot.
        objDropDownPS3Eye.GetComponent<Dropdown>().onValueChanged.RemoveAllListeners();
        objDropDownPS3Eye.GetComponent<Dropdown>().value = selectedCameraIndex;
        objDropDownPS3Eye.GetComponent<Dropdown>().onValueChanged.AddListener(delegate { OnDropdownPS3Eye(); });

        objDropdownCamLoc.GetComponent<Dropdown>().onValueChanged.RemoveAllListeners();
        // The location dropdown shows the selected slot's stored option index; the controls below
        // follow the same pattern for their own fields.
        objDropdownCamLoc.GetComponent<Dropdown>().value = settingsInstances[selectedCameraIndex].cameraLocation;
        objDropdownCamLoc.GetComponent<Dropdown>().onValueChanged.AddListener(delegate { OnDropdownCamLoc(); });

        objSliderZoom.GetComponent<Slider>().onValueChanged.RemoveAllListeners();
        objSliderZoom.GetComponent<Slider>().value = settingsInstances[selectedCameraIndex].topomapZoomValue;
        objSliderZoom.GetComponent<Slider>().onValueChanged.AddListener(delegate { OnSliderZoomValueChanged(); });

        // The zoom label is a fixed caption line followed by the zoom value. This object is
        // clicked as a button that resets zoom, not used for text entry.
        objInputFieldZoom.GetComponentInChildren<Text>().text = "缩放参数\n" + settingsInstances[selectedCameraIndex].topomapZoomValue.ToString();
        objInputFieldZoom.GetComponent<Button>().onClick.RemoveAllListeners();
        objInputFieldZoom.GetComponent<Button>().onClick.AddListener(delegate { OnButtonZoomClick(); });

        objToggleAutoGain.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        objToggleAutoGain.GetComponent<Toggle>().isOn = settingsInstances[selectedCameraIndex].autoGain;
        objToggleAutoGain.GetComponent<Toggle>().onValueChanged.AddListener(delegate { OnToggleAutoGainValueChanged(); });

        objInputFieldGain.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldGain.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].gain.ToString();
        objInputFieldGain.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldGainValueChanged(); });

        objToggleAutoWhiteBalance.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        objToggleAutoWhiteBalance.GetComponent<Toggle>().isOn = settingsInstances[selectedCameraIndex].autoWhiteBalance;
        objToggleAutoWhiteBalance.GetComponent<Toggle>().onValueChanged.AddListener(delegate { OnToggleAutoWhiteBalanceValueChanged(); });

        objInputFieldExposure.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldExposure.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].exposure.ToString();
        objInputFieldExposure.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldExposureValueChanged(); });

        objInputFieldSharpness.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldSharpness.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].sharpness.ToString();
        objInputFieldSharpness.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldSharpnessValueChanged(); });

        objInputFieldContrast.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldContrast.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].contrast.ToString();
        objInputFieldContrast.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldContrastValueChanged(); });

        objInputFieldBrightness.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldBrightness.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].brightness.ToString();
        objInputFieldBrightness.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldBrightnessValueChanged(); });

        objInputFieldHue.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldHue.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].hue.ToString();
        objInputFieldHue.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldHueValueChanged(); });

        objInputFieldRedBalance.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldRedBalance.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].redBalance.ToString();
        objInputFieldRedBalance.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldRedBalanceValueChanged(); });

        objInputFieldBlueBalance.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldBlueBalance.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].blueBalance.ToString();
        objInputFieldBlueBalance.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldBlueBalanceValueChanged(); });

        objInputFieldGreenBalance.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldGreenBalance.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].greenBalance.ToString();
        objInputFieldGreenBalance.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldGreenBalanceValueChanged(); });

        objToggleLeftRight.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        objToggleLeftRight.GetComponent<Toggle>().isOn = settingsInstances[selectedCameraIndex].hFlip;
        objToggleLeftRight.GetComponent<Toggle>().onValueChanged.AddListener(delegate { OnToggleLeftRightValueChanged(); });

        objToggleUpDown.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        objToggleUpDown.GetComponent<Toggle>().isOn = settingsInstances[selectedCameraIndex].vFlip;
        objToggleUpDown.GetComponent<Toggle>().onValueChanged.AddListener(delegate { OnToggleUpDownValueChanged(); });

        // Rotate, Reset, OK and the calibrate buttons have no value to show, so only their click
        // handlers are attached.
        objButtonRotate.GetComponent<Button>().onClick.RemoveAllListeners();
        objButtonRotate.GetComponent<Button>().onClick.AddListener(delegate { OnButtonRotateClick(); });

        objButtonReset.GetComponent<Button>().onClick.RemoveAllListeners();
        objButtonReset.GetComponent<Button>().onClick.AddListener(delegate { OnButtonResetClick(); });

        objButtonOK.GetComponent<Button>().onClick.RemoveAllListeners();
        objButtonOK.GetComponent<Button>().onClick.AddListener(delegate { OnButtonOKClick(); });

        objButtonCalibrateTL.GetComponent<Button>().onClick.RemoveAllListeners();
        objButtonCalibrateTL.GetComponent<Button>().onClick.AddListener(delegate { OnButtonCalibrateTLClick(); });
        objButtonCalibrateTR.GetComponent<Button>().onClick.RemoveAllListeners();
        objButtonCalibrateTR.GetComponent<Button>().onClick.AddListener(delegate { OnButtonCalibrateTRClick(); });
        objButtonCalibrateBL.GetComponent<Button>().onClick.RemoveAllListeners();
        objButtonCalibrateBL.GetComponent<Button>().onClick.AddListener(delegate { OnButtonCalibrateBLClick(); });
        objButtonCalibrateBR.GetComponent<Button>().onClick.RemoveAllListeners();
        objButtonCalibrateBR.GetComponent<Button>().onClick.AddListener(delegate { OnButtonCalibrateBRClick(); });
    }

    /// <summary>
    /// Runs every frame but does nothing unless UIMain reports sensor device 1 and the canvas is
    /// not fully transparent. It then sets panel visibility, enables or disables the controls, and
    /// handles the mouse in this order: left press, left hold, left release, right press.
    /// </summary>
    void Update()
    {
        if (objCanvas.GetComponent<UIMain>().GetSensorDevice() == 1 && objCanvas.GetComponent<CanvasGroup>().alpha != 0)
        {
            // While any corner is being marked, the panel stays hidden and the mode dropdown stays
            // locked until a right click clears the flags.
            if (isMarkingTL || isMarkingTR || isMarkingBL || isMarkingBR)
            {
                objDropDownMode.GetComponent<Dropdown>().interactable = false;
                objPS3EyePanel.SetActive(false);
            }
            else
            {
                objDropDownMode.GetComponent<Dropdown>().interactable = true;
                objPS3EyePanel.SetActive(true);
            }

            // With no device reported, or with a map mode other than REALSAND, every control
            // except OK is disabled. The return then skips all mouse handling for this frame, so
            // dragging and marking stop as well. The device list is asked for again on every
            // frame.
            if (GameObject.Find("Main Camera").GetComponent<PS3EyeDocument>().GetDevices().Length == 0 || objCanvas.GetComponent<UIMain>().GetMapMode() != (int)UIMain.MAP_MODE.REALSAND)
            {
                objDropDownPS3Eye.GetComponent<Dropdown>().interactable = false;
                objDropdownCamLoc.GetComponent<Dropdown>().interactable = false;
                objSliderZoom.GetComponent<Slider>().interactable = false;
                objToggleAutoGain.GetComponent<Toggle>().interactable = false;
                objInputFieldGain.GetComponent<InputField>().interactable = false;
                objToggleAutoWhiteBalance.GetComponent<Toggle>().interactable = false;
                objInputFieldExposure.GetComponent<InputField>().interactable = false;
                objInputFieldSharpness.GetComponent<InputField>().interactable = false;
                objInputFieldContrast.GetComponent<InputField>().interactable = false;
                objInputFieldBrightness.GetComponent<InputField>().interactable = false;
                objInputFieldHue.GetComponent<InputField>().interactable = false;
                objInputFieldRedBalance.GetComponent<InputField>().interactable = false;
                objInputFieldBlueBalance.GetComponent<InputField>().interactable = false;
                objInputFieldGreenBalance.GetComponent<InputField>().interactable = false;
                objToggleUpDown.GetComponent<Toggle>().interactable = false;
                objToggleLeftRight.GetComponent<Toggle>().interactable = false;
                objButtonRotate.GetComponent<Button>().interactable = false;
                objInputFieldZoom.GetComponent<Button>().interactable = false;
                objButtonReset.GetComponent<Button>().interactable = false;
                objButtonCalibrateTL.GetComponent<Button>().interactable = false;
                objButtonCalibrateTR.GetComponent<Button>().interactable = false;
                objButtonCalibrateBL.GetComponent<Button>().interactable = false;
                objButtonCalibrateBR.GetComponent<Button>().interactable = false;
                return;
            }
            else
            {
                // Both branches set every control's flag each frame, so the controls follow the
                // gate as soon as it changes.
                objDropDownPS3Eye.GetComponent<Dropdown>().interactable = true;
                objDropdownCamLoc.GetComponent<Dropdown>().interactable = true;
                objSliderZoom.GetComponent<Slider>().interactable = true;
                objToggleAutoGain.GetComponent<Toggle>().interactable = true;
                objInputFieldGain.GetComponent<InputField>().interactable = true;
                objToggleAutoWhiteBalance.GetComponent<Toggle>().interactable = true;
                objInputFieldExposure.GetComponent<InputField>().interactable = true;
                objInputFieldSharpness.GetComponent<InputField>().interactable = true;
                objInputFieldContrast.GetComponent<InputField>().interactable = true;
                objInputFieldBrightness.GetComponent<InputField>().interactable = true;
                objInputFieldHue.GetComponent<InputField>().interactable = true;
                objInputFieldRedBalance.GetComponent<InputField>().interactable = true;
                objInputFieldBlueBalance.GetComponent<InputField>().interactable = true;
                objInputFieldGreenBalance.GetComponent<InputField>().interactable = true;
                objToggleUpDown.GetComponent<Toggle>().interactable = true;
                objToggleLeftRight.GetComponent<Toggle>().interactable = true;
                objButtonRotate.GetComponent<Button>().interactable = true;
                objInputFieldZoom.GetComponent<Button>().interactable = true;
                objButtonReset.GetComponent<Button>().interactable = true;
                objButtonCalibrateTL.GetComponent<Button>().interactable = true;
                objButtonCalibrateTR.GetComponent<Button>().interactable = true;
                objButtonCalibrateBL.GetComponent<Button>().interactable = true;
                objButtonCalibrateBR.GetComponent<Button>().interactable = true;
            }

            // A press over a UI element starts nothing, so clicks on panel controls never begin a
            // drag or set a corner.
            if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
            {
                // isDragging is set even while marking, but the hold branch below ignores it then.
                isDragging = true;
                dragOrigin = Input.mousePosition;

                if (isMarkingTL || isMarkingTR || isMarkingBL || isMarkingBR)
                {
                    // Casts from OutputCamera's position along the ray through the mouse, up to
                    // 10000 units. A miss leaves the hit without a collider, and no corner
                    // changes.
                    Camera cam = GameObject.Find("OutputCamera").GetComponent<Camera>();
                    RaycastHit cross1;
                    Ray ray1 = cam.ScreenPointToRay(Input.mousePosition);
                    Physics.Raycast(cam.gameObject.transform.position, ray1.direction, out cross1, 10000f);

                    if (cross1.collider)
                    {
                        // The pixel size of the hit object's main texture sets the scale of the
                        // stored corner.
                        int width = cross1.collider.gameObject.GetComponent<Renderer>().material.mainTexture.width;
                        int height = cross1.collider.gameObject.GetComponent<Renderer>().material.mainTexture.height;

                        GameObject objOutputView = GameObject.Find("OutputView");
                        GameObject TL = GameObject.Find("OutputViewTL");
                        GameObject BR = GameObject.Find("OutputViewBR");

                        // Moves the marker positions and the hit point into OutputView's local
                        // frame: subtract its position, undo its rotation, and divide by its
                        // scale. This keeps the ratio below independent of how the view is placed,
                        // turned or sized.
                        Vector3 scale = objOutputView.transform.localScale;
                        scale = new Vector3(1 / scale.x, 1 / scale.y, 1 / scale.z);
                        Vector3 vectorTL = Vector3.Scale(Quaternion.Inverse(objOutputView.transform.rotation) * (TL.transform.position - objOutputView.transform.position), scale);
                        Vector3 vectorBR = Vector3.Scale(Quaternion.Inverse(objOutputView.transform.rotation) * (BR.transform.position - objOutputView.transform.position), scale);
                        Vector3 vectorCross = Vector3.Scale(Quaternion.Inverse(objOutputView.transform.rotation) * (cross1.point - objOutputView.transform.position), scale);

                        // x is the normalized distance from the TL marker toward the BR marker,
                        // times the texture size, divided by UIMain's scale factor. Example: TL.x
                        // -5, BR.x 5 and hit x 0 give 0.5; with width 640 and scale factor 2, x is
                        // 160. y is computed the same way from TL.y to BR.y.
                        float x = (vectorCross.x - vectorTL.x) / (vectorBR.x - vectorTL.x) * width / objCanvas.GetComponent<UIMain>().GetScaleFactor();
                        float y = (vectorCross.y - vectorTL.y) / (vectorBR.y - vectorTL.y) * height / objCanvas.GetComponent<UIMain>().GetScaleFactor();

                        // Only one corner is written per click, checked in TL, TR, BL, BR order.
                        // The flag stays set, so each further left click overwrites the same
                        // corner until a right click.
                        if (isMarkingTL)
                        {
                            settingsInstances[selectedCameraIndex].tl = new Vector2(x, y);
                        }
                        else if (isMarkingTR)
                        {
                            settingsInstances[selectedCameraIndex].tr = new Vector2(x, y);
                        }
                        else if (isMarkingBL)
                        {
                            settingsInstances[selectedCameraIndex].bl = new Vector2(x, y);
                        }
                        else if (isMarkingBR)
                        {
                            settingsInstances[selectedCameraIndex].br = new Vector2(x, y);
                        }
                        Debug.Log(x + " " + y);
                    }
                }
            }

            // Panning runs on every frame the left button is held after a press that began off the
            // UI, and never while marking.
            if (Input.GetMouseButton(0) && isDragging && (!isMarkingTL && !isMarkingTR && !isMarkingBL && !isMarkingBR))
            {
                Camera cam = GameObject.Find("OutputCamera").GetComponent<Camera>();

                RaycastHit cross1;
                // Both rays start at the camera position: one passes through the previous step's
                // screen point and one through the current mouse position.
                Ray ray1 = cam.ScreenPointToRay(dragOrigin);
                Physics.Raycast(cam.gameObject.transform.position, ray1.direction, out cross1, 10000f);

                RaycastHit cross2;
                Ray ray2 = cam.ScreenPointToRay(Input.mousePosition);
                Physics.Raycast(cam.gameObject.transform.position, ray2.direction, out cross2, 10000f);

                if (cross1.collider && cross2.collider)
                {
                    float x1 = cross1.point.x;
                    float x2 = cross2.point.x;

                    float y1 = cross1.point.y;
                    float y2 = cross2.point.y;

                    // The offsets are world-space differences of the two hit points, and z is
                    // ignored. Example: a previous hit at x 1.0 and a current hit at x 1.3 add 0.3
                    // to moveX.
                    settingsInstances[selectedCameraIndex].moveX += x2 - x1;
                    settingsInstances[selectedCameraIndex].moveY += y2 - y1;

                    // Moving the origin makes each frame add only the movement since the last
                    // step. If either ray misses, the origin stays put, and the next frame where
                    // both hit adds all the movement since then.
                    dragOrigin = Input.mousePosition;
                }
            }

            // Release ends the drag even if the pointer is over UI by then.
            if (Input.GetMouseButtonUp(0) && isDragging)
            {
                isDragging = false;
            }

            // A right click off the UI clears all four flags at once. This ends marking, and the
            // panel reappears on the next frame.
            if (Input.GetMouseButtonDown(1) && !EventSystem.current.IsPointerOverGameObject())
            {
                if (isMarkingTL || isMarkingTR || isMarkingBL || isMarkingBR)
                {
                    isMarkingTL = false;
                    isMarkingTR = false;
                    isMarkingBL = false;
                    isMarkingBR = false;
                }
            }
        }
    }

    /// <summary>
    /// Stores the slider value with no clamp of its own and refreshes the zoom label to match.
    /// </summary>
    public void OnSliderZoomValueChanged()
    {
        this.settingsInstances[selectedCameraIndex].topomapZoomValue = objSliderZoom.GetComponent<Slider>().value;
        objInputFieldZoom.GetComponentInChildren<Text>().text = "缩放参数\n" + settingsInstances[selectedCameraIndex].topomapZoomValue.ToString();
    }

    /// <summary>
    /// Toggle handlers copy isOn straight into the selected slot.
    /// </summary>
    public void OnToggleAutoGainValueChanged()
    {
        this.settingsInstances[selectedCameraIndex].autoGain = objToggleAutoGain.GetComponent<Toggle>().isOn;
    }

    /// <summary>
    /// Gain is capped at 63 and the field is rewritten with the capped value. Example: typing 90
    /// stores and shows 63. Values outside 0-255 are narrowed by the byte cast before the cap is
    /// applied. A cleared field (here and in the fields below) stores nothing until a number is
    /// typed.
    /// </summary>
    public void OnInputFieldGainValueChanged()
    {
        if (objInputFieldGain.GetComponent<InputField>().text == string.Empty) return;
        byte gain = (byte)int.Parse(objInputFieldGain.GetComponent<InputField>().text);
        gain = gain > 63 ? (byte)63 : gain;
        this.settingsInstances[selectedCameraIndex].gain = gain;
        objInputFieldGain.GetComponent<InputField>().text = gain.ToString();
    }

    public void OnToggleAutoWhiteBalanceValueChanged()
    {
        this.settingsInstances[selectedCameraIndex].autoWhiteBalance = objToggleAutoWhiteBalance.GetComponent<Toggle>().isOn;
    }

    /// <summary>
    /// Exposure is stored after the byte cast with no cap, and the field text is left as typed.
    /// Example: typing 300 stores 44 (300 - 256) while the field still shows 300.
    /// </summary>
    public void OnInputFieldExposureValueChanged()
    {
        if (objInputFieldExposure.GetComponent<InputField>().text == string.Empty) return;
        byte exposure = (byte)int.Parse(objInputFieldExposure.GetComponent<InputField>().text);
        this.settingsInstances[selectedCameraIndex].exposure = exposure;
    }

    /// <summary>
    /// Follows the gain rule: capped at 63 and written back to the field. Example: typing 64 stores
    /// and shows 63.
    /// </summary>
    public void OnInputFieldSharpnessValueChanged()
    {
        if (objInputFieldSharpness.GetComponent<InputField>().text == string.Empty) return;
        byte sharpness = (byte)int.Parse(objInputFieldSharpness.GetComponent<InputField>().text);
        sharpness = sharpness > 63 ? (byte)63 : sharpness;
        this.settingsInstances[selectedCameraIndex].sharpness = sharpness;
        objInputFieldSharpness.GetComponent<InputField>().text = sharpness.ToString();
    }

    /// <summary>
    /// Contrast, brightness, hue and the three balance fields follow the exposure rule: byte cast,
    /// no cap, and the text left as typed.
    /// </summary>
    public void OnInputFieldContrastValueChanged()
    {
        if (objInputFieldContrast.GetComponent<InputField>().text == string.Empty) return;
        byte contrast = (byte)int.Parse(objInputFieldContrast.GetComponent<InputField>().text);
        this.settingsInstances[selectedCameraIndex].contrast = contrast;
    }

    public void OnInputFieldBrightnessValueChanged()
    {
        if (objInputFieldBrightness.GetComponent<InputField>().text == string.Empty) return;
        byte brightness = (byte)int.Parse(objInputFieldBrightness.GetComponent<InputField>().text);
        this.settingsInstances[selectedCameraIndex].brightness = brightness;
    }

    public void OnInputFieldHueValueChanged()
    {
        if (objInputFieldHue.GetComponent<InputField>().text == string.Empty) return;
        byte hue = (byte)int.Parse(objInputFieldHue.GetComponent<InputField>().text);
        this.settingsInstances[selectedCameraIndex].hue = hue;
    }

    public void OnInputFieldRedBalanceValueChanged()
    {
        if (objInputFieldRedBalance.GetComponent<InputField>().text == string.Empty) return;
        byte redBalance = (byte)int.Parse(objInputFieldRedBalance.GetComponent<InputField>().text);
        this.settingsInstances[selectedCameraIndex].redBalance = redBalance;
    }

    public void OnInputFieldBlueBalanceValueChanged()
    {
        if (objInputFieldBlueBalance.GetComponent<InputField>().text == string.Empty) return;
        byte blueBalance = (byte)int.Parse(objInputFieldBlueBalance.GetComponent<InputField>().text);
        this.settingsInstances[selectedCameraIndex].blueBalance = blueBalance;
    }

    public void OnInputFieldGreenBalanceValueChanged()
    {
        if (objInputFieldGreenBalance.GetComponent<InputField>().text == string.Empty) return;
        byte greenBalance = (byte)int.Parse(objInputFieldGreenBalance.GetComponent<InputField>().text);
        this.settingsInstances[selectedCameraIndex].greenBalance = greenBalance;
    }

    /// <summary>
    /// The flip toggles set vFlip and hFlip directly from their isOn state.
    /// </summary>
    public void OnToggleUpDownValueChanged()
    {
        this.settingsInstances[selectedCameraIndex].vFlip = objToggleUpDown.GetComponent<Toggle>().isOn;
    }

    public void OnToggleLeftRightValueChanged()
    {
        this.settingsInstances[selectedCameraIndex].hFlip = objToggleLeftRight.GetComponent<Toggle>().isOn;
    }

    /// <summary>
    /// Cycles the selected slot's rotation through 0, 1, 2, 3 and back to 0, one step per click.
    /// </summary>
    public void OnButtonRotateClick()
    {
        if (settingsInstances[selectedCameraIndex].rotate == 3)
        {
            settingsInstances[selectedCameraIndex].rotate = 0;
        }
        else
        {
            settingsInstances[selectedCameraIndex].rotate++;
        }
    }

    /// <summary>
    /// Replaces the selected slot with a new Settings, so zoom, moveX/moveY, corners, rotation and
    /// all camera values return to the constructor defaults. It then redraws the controls with
    /// handlers detached.
    /// </summary>
    public void OnButtonResetClick()
    {
        // Except to reset usb_path
        string usbPath = settingsInstances[selectedCameraIndex].usbPath;
        settingsInstances[selectedCameraIndex] = new Settings();
        // Carries the path over so the slot still matches its device on the next load and stays in
        // the same dropdown position.
        settingsInstances[selectedCameraIndex].usbPath = usbPath;

        objSliderZoom.GetComponent<Slider>().onValueChanged.RemoveAllListeners();
        objSliderZoom.GetComponent<Slider>().value = settingsInstances[selectedCameraIndex].topomapZoomValue;
        objSliderZoom.GetComponent<Slider>().onValueChanged.AddListener(delegate { OnSliderZoomValueChanged(); });

        objInputFieldZoom.GetComponentInChildren<Text>().text = "缩放参数\n" + settingsInstances[selectedCameraIndex].topomapZoomValue.ToString();

        objToggleAutoGain.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        objToggleAutoGain.GetComponent<Toggle>().isOn = settingsInstances[selectedCameraIndex].autoGain;
        objToggleAutoGain.GetComponent<Toggle>().onValueChanged.AddListener(delegate { OnToggleAutoGainValueChanged(); });

        objInputFieldGain.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldGain.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].gain.ToString();
        objInputFieldGain.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldGainValueChanged(); });

        objToggleAutoWhiteBalance.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        objToggleAutoWhiteBalance.GetComponent<Toggle>().isOn = settingsInstances[selectedCameraIndex].autoWhiteBalance;
        objToggleAutoWhiteBalance.GetComponent<Toggle>().onValueChanged.AddListener(delegate { OnToggleAutoWhiteBalanceValueChanged(); });

        objInputFieldExposure.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldExposure.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].exposure.ToString();
        objInputFieldExposure.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldExposureValueChanged(); });

        objInputFieldSharpness.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldSharpness.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].sharpness.ToString();
        objInputFieldSharpness.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldSharpnessValueChanged(); });

        objInputFieldContrast.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldContrast.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].contrast.ToString();
        objInputFieldContrast.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldContrastValueChanged(); });

        objInputFieldBrightness.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldBrightness.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].brightness.ToString();
        objInputFieldBrightness.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldBrightnessValueChanged(); });

        objInputFieldHue.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldHue.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].hue.ToString();
        objInputFieldHue.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldHueValueChanged(); });

        objInputFieldRedBalance.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldRedBalance.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].redBalance.ToString();
        objInputFieldRedBalance.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldRedBalanceValueChanged(); });

        objInputFieldBlueBalance.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldBlueBalance.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].blueBalance.ToString();
        objInputFieldBlueBalance.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldBlueBalanceValueChanged(); });

        objInputFieldGreenBalance.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldGreenBalance.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].greenBalance.ToString();
        objInputFieldGreenBalance.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldGreenBalanceValueChanged(); });

        objToggleLeftRight.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        objToggleLeftRight.GetComponent<Toggle>().isOn = settingsInstances[selectedCameraIndex].hFlip;
        objToggleLeftRight.GetComponent<Toggle>().onValueChanged.AddListener(delegate { OnToggleLeftRightValueChanged(); });

        objToggleUpDown.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        objToggleUpDown.GetComponent<Toggle>().isOn = settingsInstances[selectedCameraIndex].vFlip;
        objToggleUpDown.GetComponent<Toggle>().onValueChanged.AddListener(delegate { OnToggleUpDownValueChanged(); });

        objDropdownCamLoc.GetComponent<Dropdown>().onValueChanged.RemoveAllListeners();
        objDropdownCamLoc.GetComponent<Dropdown>().value = settingsInstances[selectedCameraIndex].cameraLocation;
        objDropdownCamLoc.GetComponent<Dropdown>().onValueChanged.AddListener(delegate { OnDropdownCamLoc(); });
    }

    /// <summary>
    /// Hands off to UIMain.TimeoutUI and AllSceneCtrl.OnSettingComplete; it neither saves settings
    /// nor changes any slot itself.
    /// </summary>
    public void OnButtonOKClick()
    {
        objCanvas.GetComponent<UIMain>().TimeoutUI();
        GameObject.Find("SceneManagerCanvas").GetComponent<AllSceneCtrl>().OnSettingComplete();
    }

    /// <summary>
    /// Resets only the selected slot's zoom to 0, then redraws the slider and label without running
    /// OnSliderZoomValueChanged.
    /// </summary>
    public void OnButtonZoomClick()
    {
        this.settingsInstances[selectedCameraIndex].topomapZoomValue = 0.0f;
        objSliderZoom.GetComponent<Slider>().onValueChanged.RemoveAllListeners();
        objSliderZoom.GetComponent<Slider>().value = settingsInstances[selectedCameraIndex].topomapZoomValue;
        objSliderZoom.GetComponent<Slider>().onValueChanged.AddListener(delegate { OnSliderZoomValueChanged(); });

        objInputFieldZoom.GetComponentInChildren<Text>().text = "缩放参数\n" + settingsInstances[selectedCameraIndex].topomapZoomValue.ToString();
    }

    /// <summary>
    /// Switches which slot the handlers edit, then redraws every control from that slot with
    /// handlers detached, so setting the controls does not run the edit handlers.
    /// </summary>
    public void OnDropdownPS3Eye()
    {
        // Dropdown positions match slot positions for the connected cameras, so the dropdown value
        // is used directly as the slot index.
        selectedCameraIndex = objDropDownPS3Eye.GetComponent<Dropdown>().value;

        objSliderZoom.GetComponent<Slider>().onValueChanged.RemoveAllListeners();
        objSliderZoom.GetComponent<Slider>().value = settingsInstances[selectedCameraIndex].topomapZoomValue;
        objSliderZoom.GetComponent<Slider>().onValueChanged.AddListener(delegate { OnSliderZoomValueChanged(); });
        objInputFieldZoom.GetComponentInChildren<Text>().text = "缩放参数\n" + settingsInstances[selectedCameraIndex].topomapZoomValue.ToString();

        objToggleAutoGain.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        objToggleAutoGain.GetComponent<Toggle>().isOn = settingsInstances[selectedCameraIndex].autoGain;
        objToggleAutoGain.GetComponent<Toggle>().onValueChanged.AddListener(delegate { OnToggleAutoGainValueChanged(); });

        objInputFieldGain.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldGain.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].gain.ToString();
        objInputFieldGain.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldGainValueChanged(); });

        objToggleAutoWhiteBalance.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        objToggleAutoWhiteBalance.GetComponent<Toggle>().isOn = settingsInstances[selectedCameraIndex].autoWhiteBalance;
        objToggleAutoWhiteBalance.GetComponent<Toggle>().onValueChanged.AddListener(delegate { OnToggleAutoWhiteBalanceValueChanged(); });

        objInputFieldExposure.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldExposure.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].exposure.ToString();
        objInputFieldExposure.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldExposureValueChanged(); });

        objInputFieldSharpness.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldSharpness.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].sharpness.ToString();
        objInputFieldSharpness.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldSharpnessValueChanged(); });

        objInputFieldContrast.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldContrast.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].contrast.ToString();
        objInputFieldContrast.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldContrastValueChanged(); });

        objInputFieldBrightness.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldBrightness.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].brightness.ToString();
        objInputFieldBrightness.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldBrightnessValueChanged(); });

        objInputFieldHue.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldHue.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].hue.ToString();
        objInputFieldHue.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldHueValueChanged(); });

        objInputFieldRedBalance.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldRedBalance.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].redBalance.ToString();
        objInputFieldRedBalance.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldRedBalanceValueChanged(); });

        objInputFieldBlueBalance.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldBlueBalance.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].blueBalance.ToString();
        objInputFieldBlueBalance.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldBlueBalanceValueChanged(); });

        objInputFieldGreenBalance.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
        objInputFieldGreenBalance.GetComponent<InputField>().text = settingsInstances[selectedCameraIndex].greenBalance.ToString();
        objInputFieldGreenBalance.GetComponent<InputField>().onValueChanged.AddListener(delegate { OnInputFieldGreenBalanceValueChanged(); });

        objToggleLeftRight.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        objToggleLeftRight.GetComponent<Toggle>().isOn = settingsInstances[selectedCameraIndex].hFlip;
        objToggleLeftRight.GetComponent<Toggle>().onValueChanged.AddListener(delegate { OnToggleLeftRightValueChanged(); });

        objToggleUpDown.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        objToggleUpDown.GetComponent<Toggle>().isOn = settingsInstances[selectedCameraIndex].vFlip;
        objToggleUpDown.GetComponent<Toggle>().onValueChanged.AddListener(delegate { OnToggleUpDownValueChanged(); });

        objDropdownCamLoc.GetComponent<Dropdown>().onValueChanged.RemoveAllListeners();
        objDropdownCamLoc.GetComponent<Dropdown>().value = settingsInstances[selectedCameraIndex].cameraLocation;
        objDropdownCamLoc.GetComponent<Dropdown>().onValueChanged.AddListener(delegate { OnDropdownCamLoc(); });
    }

    /// <summary>
    /// Stores the chosen option's index, not its label.
    /// </summary>
    public void OnDropdownCamLoc()
    {
        settingsInstances[selectedCameraIndex].cameraLocation = objDropdownCamLoc.GetComponent<Dropdown>().value;
    }

    /// <summary>
    /// Each calibrate button only raises its flag. Update then hides the panel, and the next left
    /// click off the UI sets that corner.
    /// </summary>
    public void OnButtonCalibrateTLClick()
    {
        isMarkingTL = true;
    }

    public void OnButtonCalibrateTRClick()
    {
        isMarkingTR = true;
    }

    public void OnButtonCalibrateBLClick()
    {
        isMarkingBL = true;
    }

    public void OnButtonCalibrateBRClick()
    {
        isMarkingBR = true;
    }

    /// <summary>
    /// Writes every slot, including those for cameras that are not connected. It then detaches the
    /// scene handler so a later unload does not call it again.
    /// </summary>
    void OnApplicationQuit()
    {
        WriteSettings(settingsInstances);
        SceneManager.sceneUnloaded -= OnSceneUnloaded;
    }

    /// <summary>
    /// Unloading MainScene saves the same way as quitting, so edits persist after leaving that
    /// scene.
    /// </summary>
    void OnSceneUnloaded(Scene scene)
    {
        if (scene.name == "MainScene")
        {
            OnApplicationQuit();
        }
    }

    /// <summary>
    /// Writes slot i to ps3eye{i}.json under Application.persistentDataPath as indented JSON.
    /// Connected cameras come first in slot order, so a camera's file number can change between
    /// runs; loading matches by usbPath rather than by file number.
    /// </summary>
    static void WriteSettings(Settings[] settings)
    {
        for (int i = 0; i < settings.Length; i++)
        {
            string settingsJson = JsonUtility.ToJson(settings[i], true);
            Debug.Log(settingsJson);

            string path = Application.persistentDataPath + "/ps3eye" + i.ToString() + ".json";
            Debug.Log(path);
            // Passing false overwrites any existing file instead of appending to it.
            StreamWriter sw = new StreamWriter(path, false);
            sw.WriteLine(settingsJson);
            sw.Close();
        }
    }

    /// <summary>
    /// Fills sixteen slots from ps3eye0.json to ps3eye15.json; a missing file yields a default
    /// Settings.
    /// </summary>
    static Settings[] ReadSettings()
    {
        Settings[] settings = new Settings[16];
        for (int i = 0; i < settings.Length; i++)
        {
            string path = Application.persistentDataPath + "/ps3eye" + i.ToString() + ".json";
            Debug.Log(path);

            if (File.Exists(path))
            {
                StreamReader sr = new StreamReader(path);
                string settingsJson = sr.ReadToEnd();
                sr.Close();

                Debug.Log(settingsJson);
                // JsonUtility.FromJson fills the public fields of Settings from the file's JSON
                // text.
                settings[i] = JsonUtility.FromJson(settingsJson, typeof(Settings)) as Settings;
            }
            else
            {
                settings[i] = new Settings();
            }
        }
        return settings;
    }
}
