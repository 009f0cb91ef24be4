/*
 * Keeps one controller alive across scene loads. It reads scene lists and saved run settings from
 * XML, holds back its menu until a registration code passes, builds the scene selection list for
 * each group, opens PS3 Eye detectors from per-camera JSON files, and cycles through the chosen
 * scenes. Start loads the scene names, wires the UI in Init, then validates the stored code; on
 * success VerifySuccess reads the camera settings and RunData.xml and either starts at once or
 * fills the menu. OnInputButtonDown saves the selection and InitCutScene opens the detectors and
 * loads the first scene. After that the timer in Update, the game-start count or level pass calls
 * switch scenes, while other scenes read merged touch points through GetInput.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

using System.IO;
using System.Xml;
using static SandSDKWrapper;

/// <summary>
/// 场景控制器单件的全场景通用脚本
/// </summary>
public class AllSceneCtrl : MonoBehaviour
{

	/// <summary>
	/// 调试场景名
	/// </summary>
	public string m_debugSceneName;
	/// <summary>
	/// 二重画面调整场景名
	/// </summary>
	public string m_towDisplayAdjSceneName;
	/// <summary>
	/// 三重画面调整场景名
	/// </summary>
	public string m_threeDisplayAdjSceneName;
	/// <summary>
	/// 空场景名
	/// </summary>
	public string m_emptySceneName;
	/// <summary>
	/// 管理器场景名
	/// </summary>
	public string m_managerSceneName;

	/// <summary>
	/// UI列表
	/// </summary>
	private GameObject m_uiScrollView;
	/// <summary>
	/// UI列表内容
	/// </summary>
	private RectTransform m_uiContent;
	/// <summary>
	/// UI列表单项
	/// </summary>
	private Toggle[] m_itemToggles;
	/// <summary>
	/// UI列表单项原件
	/// </summary>
	private GameObject m_preItem;
	/// <summary>
	/// UI列表单项高度
	/// </summary>
	private float m_itemHeight;
	/// <summary>
	/// UI面板
	/// </summary>
	private GameObject m_uiPanelObj;
	/// <summary>
	/// 设置面板
	/// </summary>
	private GameObject m_settingPanelObj;
	/// <summary>
	/// 亮度滑棒
	/// </summary>
	private Slider m_lightThresholdSlider;
	/// <summary>
	/// 亮度数值单位
	/// </summary>
	private Text m_lightThresholdText;
	/// <summary>
	/// 显示设置按钮
	/// </summary>
	private Button m_showSetPanelButton;
	/// <summary>
	/// 屏幕方向复选框
	/// </summary>
	private Toggle m_orientationToggle;
	/// <summary>
	/// 全选复选框
	/// </summary>
	private Toggle m_uiSelectToggle;
	/// <summary>
	/// 时间输入框
	/// </summary>
	private InputField m_uiTimeInputField;
	/// <summary>
	/// 次数输入框
	/// </summary>
	private InputField m_uiCountInputField;
	/// <summary>
	/// 输入按钮
	/// </summary>
	private Button m_uiInputButton;
	/// <summary>
	/// 操作调整按钮
	/// </summary>
	private Button m_uiAdjustButton;
	/// <summary>
	/// 二重画面调整按钮
	/// </summary>
	private Button m_uiTwoDisplayAdj;
	/// <summary>
	/// 三重画面调整按钮
	/// </summary>
	private Button m_uiThreeDisplayAdj;
	/// <summary>
	/// 退出按钮
	/// </summary>
	private Button m_uiExitButton;
	/// <summary>
	/// 分组复选框
	/// </summary>
	private Toggle[] m_groupToggles;

	/// <summary>
	/// 分组数量
	/// </summary>
	private uint m_groupNum = 7;

	/// <summary>
	/// 场景名列表
	/// </summary>
	private string[][] m_sceneNames;

	/// <summary>
	/// 场景运行设置
	/// </summary>
	private CSceneRunData m_sceneDatas;

	/// <summary>
	/// 当前场景剩余时间
	/// </summary>
	private float m_nowTime;
	/// <summary>
	/// 当前关剩余次数
	/// </summary>
	private float m_nowCount;

	/// <summary>
	/// 上一次的分组
	/// </summary>
	private int m_modeOld = -2;

	/// <summary>
	/// 激活的场景列表
	/// </summary>
	private System.Collections.Generic.List<string> m_actSceneNames;

	/// <summary>
	/// 异步
	/// </summary>
	private AsyncOperation m_async;
	/// <summary>
	/// 是否开始过场 
	/// </summary>
	private bool m_cutScene;
	/// <summary>
	/// 上一次游戏场景名，避免之间重复
	/// </summary>
	private string m_lastSceneName;
	/// <summary>
	/// 正在进行的场景索引，错误值为-1
	/// </summary>
	private int m_actSceneIndex = -1;
	/// <summary>
	/// 过场模式
	/// </summary>
	private SceneBase.CutMode m_cutMode = SceneBase.CutMode.NULL;

	/// <summary>
	/// 显示时间模式
	/// </summary>
	private Text m_timeText_landscape;
	/// <summary>
	/// SetOrientation shows at most one of the landscape and portrait text/image pairs, and only
	/// while the cut mode is TIME; Init hides all four.
	/// </summary>
	private Image m_timeImage_landscape;
	private Text m_timeText_portrait;
	private Image m_timeImage_portrait;

	/// <summary>
	/// 验证通过
	/// </summary>
	bool m_isVerify;

	/// <summary>
	/// 注册文件名
	/// </summary>
	string m_registerFileName = "SandBoxReg.dat";

	/// <summary>
	/// 注册提示文本
	/// </summary>
	private Text m_registerText;
	/// <summary>
	/// 注册img对象
	/// </summary>
	private GameObject m_registerImage;
	/// <summary>
	/// 注册按钮
	/// </summary>
	private Button m_registerButton;
	/// <summary>
	/// 注册输入框
	/// </summary>
	private InputField m_registerInputField;
	/// <summary>
	/// 注册错误提示对象
	/// </summary>
	private GameObject m_registerErrorImage;


	/// <summary>
	/// Holds one slot per counted camera, indexed by cameraLocation. It stays null until
	/// CreatDetects runs, and a slot stays null when no settings entry has that location.
	/// </summary>
	public PS3EyeDetector[] m_detectors;

	/// <summary>
	/// 设置项列表
	/// <lu>
	/// <li>&lt;摄像头索引，摄像头设置&gt;</li>
	/// </lu>
	/// </summary>
	private System.Collections.Generic.Dictionary<int, UIPS3Eye.Settings> m_settingsDict;

	/// <summary>
	/// 获取摄像头数量
	/// </summary>
	public int CameraCount
	{
		// Counts only settings files that have a usbPath and a cameraLocation not already seen;
		// StopAllDetect resets it to 0.
		get { return m_maxCameraCount; }
	}
	/// <summary>
	/// 相机最大数量
	/// </summary>
	private int m_maxCameraCount;
	/// <summary>
	/// Number of ps3eye{i}.json indexes that ReadCameraSettings probes, so i runs from 0 to 15.
	/// </summary>
	private int m_cameraSetNum = 16;


	/// <summary>
	/// The order matters: LoadSceneXml creates m_sceneDatas and the mark arrays, Init looks up the
	/// UI, and only then can ReadReg call VerifySuccess, which touches both. DontDestroyOnLoad
	/// keeps this object when LoadSceneAsync replaces the scene.
	/// </summary>
	void Start()
	{
		DontDestroyOnLoad(this.gameObject);
		LoadSceneXml();
		Init();

		ReadReg();
	}

	void Update()
	{
		// The countdown runs first, so a scene switch it starts in this frame is already being
		// polled by the completion check below in the same frame.
		UpdateUiTime();

		if(m_cutScene)
		{
			CutSceneComplete();
		}

	}

	/// <summary>
	/// Detectors are stopped before the driver is uninitialised and the array is dropped; the
	/// current settings are then written back to RunData.xml, including when OnEmptySceneInit
	/// destroys this object.
	/// </summary>
	void OnDestroy()
	{
		if(null != m_actSceneNames)
		{
			m_actSceneNames.Clear();
		}

		StopAllDetect();

		PS3EyeDetector.UninitPS3eyeDriver();

		m_detectors = null;
		//保存一次设置数据
		WriteXml();
	}
	/// <summary>
	/// 初始化
	/// </summary>
	void Init()
	{
		// Holds the scene names picked for the current run, in list order; CutScene walks it by
		// index.
		m_actSceneNames = new System.Collections.Generic.List<string>();

		// Sized by m_groupNum (7); the slots filled below follow the same order as GetModeByIndex,
		// so a toggle index doubles as a group index in m_sceneMark and m_sceneNames.
		m_groupToggles = new Toggle[m_groupNum];

		m_preItem = Resources.Load("SceneManager/Prefabs/UiItem") as GameObject;
		// The height of the prefab's image sets the row spacing that GenerateItems uses, 1.1
		// heights per row.
		m_itemHeight = m_preItem.transform.Find("UiItemImage").GetComponent<RectTransform>().sizeDelta.y;

		m_uiScrollView = GameObject.Find("UiScrollView");
		m_uiContent = m_uiScrollView.transform.Find("UiViewport").Find("UiContent").GetComponent<RectTransform>();

        m_uiPanelObj = GameObject.Find("UiPanel");
        m_settingPanelObj = GameObject.Find("SettingPanel");
        m_lightThresholdSlider = m_settingPanelObj.transform.Find("LightThrshold").Find("LightThresholdSlider").GetComponent<Slider>();
        m_lightThresholdText = m_settingPanelObj.transform.Find("LightThrshold").Find("LightThresholdSlider").Find("Handle Slide Area").Find("Handle").Find("LightThresholdText").GetComponent<Text>();
        m_showSetPanelButton = GameObject.Find("ShowSetPanelButton").GetComponent<Button>();
        m_orientationToggle = m_settingPanelObj.transform.Find("Orientation").Find("OrientationToggle").GetComponent<Toggle>();
        m_uiSelectToggle = GameObject.Find("UiSelectToggle").GetComponent<Toggle>();

		m_uiInputButton = GameObject.Find("UiInputButton").GetComponent<Button>();
		m_uiAdjustButton = GameObject.Find("AdjustButton").GetComponent<Button>();
		m_uiTwoDisplayAdj = GameObject.Find("TwoDisplayAdjButton").GetComponent<Button>();
		m_uiThreeDisplayAdj = GameObject.Find("ThreeDisplayAdjButton").GetComponent<Button>();
		m_uiExitButton = GameObject.Find("UiExitButton").GetComponent<Button>();
		m_uiTimeInputField = GameObject.Find("UiTimeInputField").GetComponent<InputField>();
		m_uiCountInputField = GameObject.Find("UiCountInputField").GetComponent<InputField>();

		m_groupToggles[0] = GameObject.Find("UiGroundToggle").GetComponent<Toggle>();
		m_groupToggles[1] = GameObject.Find("UiWallToggle").GetComponent<Toggle>();
		m_groupToggles[2] = GameObject.Find("UiSlideToggle").GetComponent<Toggle>();
		m_groupToggles[3] = GameObject.Find("UiTrampolineToggle").GetComponent<Toggle>();
		m_groupToggles[4] = GameObject.Find("UiSandToggle").GetComponent<Toggle>();
		m_groupToggles[5] = GameObject.Find("UiRCToggle").GetComponent<Toggle>();
		m_groupToggles[6] = GameObject.Find("UiDisplaysToggle").GetComponent<Toggle>();

        // Every listener drops the value argument and reads the state back from its control inside
        // the handler.
        m_lightThresholdSlider.onValueChanged.AddListener(a => { OnLightThresholdSliderChange(); });
        m_showSetPanelButton.onClick.AddListener(() => { OnShowSetPanelButtonDown(); });
        m_orientationToggle.onValueChanged.AddListener(a => { OnOrientationToggleDown(); });
        m_uiSelectToggle.onValueChanged.AddListener(a => { OnSelect(); });
		m_uiInputButton.onClick.AddListener(() => { OnInputButtonDown(); });
		m_uiAdjustButton.onClick.AddListener(() => { OnSettingButtonDown(); });
		m_uiTwoDisplayAdj.onClick.AddListener(() => { OnTwoDisplayAdjButtonDown(); });
		m_uiThreeDisplayAdj.onClick.AddListener(() => { OnThreeDisplayAdjButtonDown(); });
		m_uiExitButton.onClick.AddListener(() => { OnExitButtonDown(); });
		m_groupToggles[0].onValueChanged.AddListener(a => { OnGroundToggle(); });
		m_groupToggles[1].onValueChanged.AddListener(a => { OnWallToggle(); });
		m_groupToggles[2].onValueChanged.AddListener(a => { OnSlideToggle(); });
		m_groupToggles[3].onValueChanged.AddListener(a => { OnTrampolineToggle(); });
		m_groupToggles[4].onValueChanged.AddListener(a => { OnSandToggle(); });
		m_groupToggles[5].onValueChanged.AddListener(a => { OnRCToggle(); });
		m_groupToggles[6].onValueChanged.AddListener(a => { OnDisplaysToggle(); });

		// These panels are hidden only after all the GameObject.Find lookups above, because
		// GameObject.Find returns only active objects; VerifySuccess shows UiPanel again.
		m_uiPanelObj.SetActive(false);
		m_settingPanelObj.SetActive(false);

		// The time displays are children of this object, found through transform.Find, so they
		// travel with the persistent controller into every scene.
		m_timeText_landscape = transform.Find("TimeText_Landscape").GetComponent<Text>();
		m_timeImage_landscape = transform.Find("TimeImage_Landscape").GetComponent<Image>();
		m_timeText_portrait = transform.Find("TimeText_Portrait").GetComponent<Text>();
		m_timeImage_portrait = transform.Find("TimeImage_Portrait").GetComponent<Image>();
		m_timeText_landscape.gameObject.SetActive(false);
		m_timeImage_landscape.gameObject.SetActive(false);
		m_timeText_portrait.gameObject.SetActive(false);
		m_timeImage_portrait.gameObject.SetActive(false);

		m_registerText = GameObject.Find("RegisterText").GetComponent<Text>();
		m_registerImage = GameObject.Find("RegisterImage");
		m_registerButton = GameObject.Find("RegisterButton").GetComponent<Button>();
		m_registerInputField = GameObject.Find("RegisterInputField").GetComponent<InputField>();
		m_registerErrorImage = GameObject.Find("RegisterErrorImage");

		// The code is checked both from the button and when editing ends in the field.
		m_registerButton.onClick.AddListener(() => { OnVerifyInput(); });
		m_registerInputField.onEndEdit.AddListener(a => { OnVerifyInput(); });

		// Stays hidden until OnVerifyInput rejects a code.
		m_registerErrorImage.SetActive(false);
	}

	/// <summary>
	/// 切换场景
	/// </summary>
	/// <returns>-1 错误 |新场景索引</returns>
	int CutScene()
	{
		// Moves to the next index and wraps: with 3 active scenes, index 2 gives 3, which is ≥ 3
		// and wraps to 0, while a start index of -1 gives 0. The scene being left is kept in
		// m_lastSceneName so CutSceneComplete does not unload it.
		m_cutScene = true;

		//场景加载索引
		int _loadSceneInd = m_actSceneIndex + 1;
		//过索引处理
		if(_loadSceneInd >= m_actSceneNames.Count)
		{
			_loadSceneInd = 0;
		}

		if(m_actSceneIndex >= 0 && m_actSceneIndex < m_actSceneNames.Count)
		{
			m_lastSceneName = m_actSceneNames[m_actSceneIndex];
		}
		else
		{
			m_lastSceneName = string.Empty;
		}

		//过场景
		m_async = SceneManager.LoadSceneAsync(m_actSceneNames[_loadSceneInd]);

		// Callers store the return value in m_actSceneIndex, so a -1 makes the next CutScene start
		// again from index 0.
		if(null != m_async)
		{
			return _loadSceneInd;
		}
		return -1;
	}
	/// <summary>
	/// 切换关卡到指定场景
	/// </summary>
	/// <param name="_sceneName"></param>
	void CutSceneLvByName(string _sceneName)
	{
		// Unlike CutScene, this leaves m_actSceneIndex unchanged, so a later CutScene goes on from
		// the current position in the list.
		m_cutScene = true;
		m_async = SceneManager.LoadSceneAsync(_sceneName);
	}
	/// <summary>
	/// 切换到调试场景
	/// </summary>
	void CutDebugScene()
	{
		m_cutScene = true;
		m_async = SceneManager.LoadSceneAsync(m_debugSceneName);
	}
	/// <summary>
	/// 切换到二重画面调整场景
	/// </summary>
	/// <remarks>调用此方法的场景应是Empty场景</remarks>
	void CutTwoDisplayAdjScene()
	{
		m_cutScene = true;
		m_async = SceneManager.LoadSceneAsync(m_towDisplayAdjSceneName);
	}
	/// <summary>
	/// 切换到三重画面调整场景
	/// </summary>
	/// <remarks>调用此方法的场景应是Empty场景</remarks>
	void CutThreeDisplayAdjScene()
	{
		m_cutScene = true;
		m_async = SceneManager.LoadSceneAsync(m_threeDisplayAdjSceneName);
	}
	/// <summary>
	/// 切换场景完成监测
	/// </summary>
	void CutSceneComplete()
	{
		// With no operation recorded, m_cutScene stays true and this check repeats every frame.
		if(null == m_async)
		{
			return;
		}

		// Progress above 0.89 counts as loaded. The loop unloads every active-list scene that is
		// still loaded, except the one just left and the one at the new index; for example, with
		// scenes A, B, C, a move from B to C skips B and C and unloads A if it is still loaded.
		if(m_async.progress > 0.89f)
		{
			m_cutScene = false;
			for(int _i = 0;_i < m_actSceneNames.Count;_i++)
			{
				if(m_actSceneNames[_i] == m_lastSceneName || _i == m_actSceneIndex)
				{
					continue;
				}
				if(SceneManager.GetSceneByName(m_actSceneNames[_i]).isLoaded)
				{
					SceneManager.UnloadSceneAsync(m_actSceneNames[_i]);
				}

			}
			Resources.UnloadUnusedAssets();
		}
	}

	/// <summary>
	/// 更新剩余时间显示
	/// </summary>
	void UpdateUiTime()
	{
		// Only TIME mode counts down; every other mode leaves m_nowTime untouched.
		if(m_cutMode != SceneBase.CutMode.TIME)
		{
			return;
		}
		// Once time has run out, the text reads as loading and the icons are hidden until
		// SetCutMode resets m_nowTime for the next scene.
		if(m_nowTime <= 0f)
		{
			m_timeText_landscape.text = "载入中...";
			m_timeText_portrait.text = "载入中...";
			m_timeImage_landscape.gameObject.SetActive(false);
			m_timeImage_portrait.gameObject.SetActive(false);
		}
		else
		{
			// The cast binds before the division, so 125.7 s gives (int)125.7 / 60 = 2 minutes and
			// (int)(125.7 − 120) = 5 seconds, which shows as "02:05".
			int _minute = (int)m_nowTime / 60;
			int _seconds = (int)(m_nowTime - _minute * 60);
			m_timeText_landscape.text = _minute.ToString().PadLeft(2, '0') + ":" + _seconds.ToString().PadLeft(2, '0');
			m_timeText_portrait.text = _minute.ToString().PadLeft(2, '0') + ":" + _seconds.ToString().PadLeft(2, '0');
			m_nowTime -= Time.deltaTime;
			// The switch fires only on the frame the timer crosses zero; later frames take the
			// loading branch above.
			if(m_nowTime <= 0f)
			{
				m_actSceneIndex = CutScene();
			}
		}
	}

	/// <summary>
	/// 读取注册文件
	/// </summary>
	void ReadReg()
	{
		//读文件
		string _regFilePath = Application.persistentDataPath + "/" + m_registerFileName;
		// A missing file or an empty first line is replaced by a single space, so ValidateLib
		// always receives a string; only the first line of the file is read.
		string _regString = " ";
		if(File.Exists(_regFilePath))
		{
			FileStream _fs = new FileStream(_regFilePath, FileMode.Open);
			StreamReader _sr = new StreamReader(_fs);
			_regString = _sr.ReadLine();
			if(string.IsNullOrEmpty(_regString))
			{
				_regString = " ";
			}
			_fs.Close();
		}
		//验证
		string _errMsg = string.Empty;
		// On failure, the message from the library is shown and the registration UI stays up, so
		// the menu remains hidden until OnVerifyInput succeeds.
		ResultCode _rc = SandSDKWrapper.ValidateLib(_regString, out _errMsg);
		if(_rc == ResultCode.SUCCESS)
		{
			VerifySuccess();
		}
		else
		{
			m_registerText.text = _errMsg;
		}
	}

	/// <summary>
	/// 验证成功
	/// </summary>
	void VerifySuccess()
	{
		// Every button handler checks m_isVerify first, so the menu does nothing until this flag
		// is set.
		m_isVerify = true;
		m_uiPanelObj.SetActive(true);
		m_registerText.gameObject.SetActive(false);
		m_registerImage.SetActive(false);
		m_registerButton.gameObject.SetActive(false);
		m_registerInputField.gameObject.SetActive(false);
		m_registerErrorImage.SetActive(false);

		//读相机设置
		ReadCameraSettings();

		//读取保存设置
		LoadUse();

		//直接进入（方便测试用）选择了“应用”且摄像头数大于0
		if(m_sceneDatas.m_choose == 0 && m_maxCameraCount > 0)
		{
			// When the last run ended through SaveDataFull (m_choose 0) and at least one camera is
			// configured, the menu is skipped. No list has been built yet, so SaveDataFull takes
			// the active scenes from the saved marks, and it keeps the loaded time and count when
			// the input fields are empty.
			OnInputButtonDown();
		}
		else{
            // Game time is stored in seconds but shown in minutes with integer division, so 300
            // shows "5" and 90 shows "1".
            m_uiTimeInputField.text = (m_sceneDatas.m_gameTime/60).ToString();
            m_uiCountInputField.text = m_sceneDatas.m_gameCount.ToString();
            // An out-of-range saved mode falls back to group 0. Turning a toggle on fires its
            // listener, which runs OnGroupToggleDown and builds the scene list for that group.
            if (m_sceneDatas.m_mode >= 0 && m_sceneDatas.m_mode < m_groupNum)
            {
                m_groupToggles[m_sceneDatas.m_mode].isOn = true;
            }
            else
            {
                m_groupToggles[0].isOn = true;
            }
            // Setting the slider fires OnLightThresholdSliderChange when the value changes, which
            // also updates the number shown on the handle.
            m_lightThresholdSlider.value = m_sceneDatas.m_lightThreshold;
            // The toggle being on means portrait, matching OnOrientationToggleDown.
            if (m_sceneDatas.m_ori == SceneBase.Orientation.LANDSCAPE)
            {
                m_orientationToggle.isOn = false;
            }
            else
            {
                m_orientationToggle.isOn = true;
            }
		}
	}

	/// <summary>
	/// 生成列表
	/// </summary>
	void GenerateItems()
	{
		// Each old row is removed by destroying the parent of its toggle before the array is
		// rebuilt.
		if(null != m_itemToggles)
		{
			for(int _i = 0;_i < m_itemToggles.Length;_i++)
			{
				Destroy(m_itemToggles[_i].transform.parent.gameObject);
				m_itemToggles[_i] = null;
			}
			m_itemToggles = null;
		}

		// The row count equals the number of scene names in the current group, so toggle i,
		// m_sceneNames[mode][i] and m_sceneMark[mode][i] all refer to one scene.
		m_itemToggles = new Toggle[m_sceneNames[m_sceneDatas.m_mode].Length];


		// The content height leaves 10% spacing per row; with a 100-unit item and 5 rows it is
		// 550. Resetting the position scrolls back to the top.
		m_uiContent.sizeDelta = new Vector2(0, m_itemHeight * 1.1f * m_itemToggles.Length);
		m_uiContent.anchoredPosition = Vector2.zero;


		// The first row's centre is the scroll view's world position raised by half its height and
		// lowered by half an item, so the top row sits flush with the top edge.
		Vector3 _firstItemPos = m_uiScrollView.transform.position + new Vector3(0, m_uiScrollView.GetComponent<RectTransform>().sizeDelta.y * 0.5f, 0)
			- new Vector3(0, m_itemHeight * 0.5f, 0);
		for(uint _i = 0;_i < m_itemToggles.Length;_i++)
		{
			//生成单项
			GameObject _item = Instantiate(m_preItem, m_uiContent);
			//取图片
			string _curSceneName = m_sceneNames[m_sceneDatas.m_mode][_i];

			// The thumbnail is loaded from Resources under the scene's own name.
			_item.transform.GetComponentInChildren<RawImage>().texture = Resources.Load("SceneManager/SceneTex/"
				+ _curSceneName) as Texture2D;
            m_itemToggles[_i] = _item.transform.GetComponentInChildren<Toggle>();

			//定位单项
			_item.transform.position = _firstItemPos - new Vector3(0, m_itemHeight * 1.1f * _i, 0);

			// Only a positive mark turns a row on; otherwise the row keeps the toggle state it has
			// from the prefab.
			if(m_sceneDatas.m_sceneMark[m_sceneDatas.m_mode][_i] > 0)
			{
				m_itemToggles[_i].isOn = true;
			}
		}
	}
	/// <summary>
	/// 根据索引返回场景分组名
	/// </summary>
	/// <param name="_modeInd"></param>
	/// <returns></returns>
	string GetModeByIndex(int _modeInd)
	{
		// Maps a group index to its XML element name in both SaveData.xml and RunData.xml; any
		// index outside 0–6 gives null.
		switch(_modeInd)
		{
			case 0:
				return "GroundName";
			case 1:
				return "WallName";
			case 2:
				return "SlideName";
			case 3:
				return "TrampolineName";
			case 4:
				return "SandName";
			case 5:
				return "RCName";
			case 6:
				return "DisplaysName";
			default:
				return null;
		}
	}

	/// <summary>
	/// 读取复选框使用情况
	/// </summary>
	void LoadUse()
	{
		// A missing RunData.xml leaves the CSceneRunData defaults (60 s, 1 count, mode 0, choose
		// 1, threshold 90, volume 0.5).
		string _filePath = Application.dataPath + "/StreamingAssets/Xml/RunData.xml";
		if(File.Exists(_filePath))
		{
			//生成Xmldocument
			XmlDocument _doc = new XmlDocument();
			_doc.Load(_filePath);

			XmlNode _root = _doc.SelectSingleNode("root");
			XmlNode _node;

			_node = _root.SelectSingleNode("GameTime");
			// Each scalar element must exist and hold a number in its value attribute; the order
			// of these reads does not matter because each node is found by name.
			m_sceneDatas.m_gameTime = int.Parse((_node as XmlElement).GetAttribute("value"));

			_node = _root.SelectSingleNode("GameCount");
			m_sceneDatas.m_gameCount = int.Parse((_node as XmlElement).GetAttribute("value"));

			_node = _root.SelectSingleNode("Mode");
			m_sceneDatas.m_mode = int.Parse((_node as XmlElement).GetAttribute("value"));

			_node = _root.SelectSingleNode("Choose");
			m_sceneDatas.m_choose = int.Parse((_node as XmlElement).GetAttribute("value"));

			_node = _root.SelectSingleNode("LightThreshold");
			m_sceneDatas.m_lightThreshold = int.Parse((_node as XmlElement).GetAttribute("value"));

			_node = _root.SelectSingleNode("Orientation");
			m_sceneDatas.m_ori = (SceneBase.Orientation)int.Parse((_node as XmlElement).GetAttribute("value"));

			_node = _root.SelectSingleNode("Sound");
			// The volume is parsed with the current culture, the same culture WriteXml uses when
			// it formats it.
			m_sceneDatas.m_inputVolume = float.Parse((_node as XmlElement).GetAttribute("value"));

			// Marks are read by position, not by element name. A missing group element is skipped,
			// children beyond the group's scene count are ignored, and slots with no child keep 0.
			for(int _i = 0;_i < m_groupNum;_i++)
			{
				string _mode = GetModeByIndex(_i);
				XmlNode _getXmlNode = _root.SelectSingleNode(_mode);
				if(_getXmlNode == null)
				{
					continue;
				}
				XmlNodeList _childNodes = _getXmlNode.ChildNodes;

				for(int _j = 0;_j < _childNodes.Count;_j++)
				{

					//设定是否选中
					if(_j >= m_sceneDatas.m_sceneMark[_i].Length)
					{
						break;
					}
					m_sceneDatas.m_sceneMark[_i][_j] = uint.Parse((_childNodes[_j] as XmlElement).GetAttribute("value"));
				}
			}
		}
	}

	/// <summary>
	/// 读取场景名列表
	/// </summary>
	void LoadSceneXml()
	{
		// Allocates one name array and one mark array slot per group; the inner arrays are created
		// only while reading SaveData.xml.
		m_sceneNames = new string[m_groupNum][];
		m_sceneDatas = new CSceneRunData();
		m_sceneDatas.m_sceneMark = new uint[m_groupNum][];

		//XmlDocument生成方式
		string _filePath = Application.dataPath + "/StreamingAssets/Xml/SaveData.xml";
		if(File.Exists(_filePath))
		{
			//生成Xmldocument
			XmlDocument _doc = new XmlDocument();
			_doc.Load(_filePath);

			XmlNode _root = _doc.SelectSingleNode("root");

			for(int _i = 0;_i < m_groupNum;_i++)
			{
				string _mode = GetModeByIndex(_i);
				// Each group element's children carry scene names in their name attribute, and the
				// mark array gets the same length, so index j in both refers to the same scene.
				XmlNodeList _childNodes = _root.SelectSingleNode(_mode).ChildNodes;

				m_sceneNames[_i] = new string[_childNodes.Count];

				m_sceneDatas.m_sceneMark[_i] = new uint[_childNodes.Count];

				for(int _j = 0;_j < _childNodes.Count;_j++)
				{
					m_sceneNames[_i][_j] = (_childNodes[_j] as XmlElement).GetAttribute("name");
				}
			}
		}
	}

	/// <summary>
	/// 写XML
	/// </summary>
	void WriteXml()
	{
		// With an existing file, every node is updated in place and the rest of the file is kept;
		// otherwise a new file is built from scratch.
		XmlDocument _doc = new XmlDocument();


		string _pathRun = Application.dataPath + "/StreamingAssets/Xml/RunData.xml";

		if(File.Exists(_pathRun))
		{
			_doc.Load(_pathRun);

			XmlNode _root = _doc.SelectSingleNode("root");
			XmlNode _node;

			_node = _root.SelectSingleNode("GameTime");
			(_node as XmlElement).SetAttribute("value", m_sceneDatas.m_gameTime.ToString());

			_node = _root.SelectSingleNode("GameCount");
			(_node as XmlElement).SetAttribute("value", m_sceneDatas.m_gameCount.ToString());

			_node = _root.SelectSingleNode("Mode");
			(_node as XmlElement).SetAttribute("value", m_sceneDatas.m_mode.ToString());

			_node = _root.SelectSingleNode("Choose");
			(_node as XmlElement).SetAttribute("value", m_sceneDatas.m_choose.ToString());


			_node = _root.SelectSingleNode("LightThreshold");
			(_node as XmlElement).SetAttribute("value", m_sceneDatas.m_lightThreshold.ToString());


			_node = _root.SelectSingleNode("Orientation");
			(_node as XmlElement).SetAttribute("value", ((int)m_sceneDatas.m_ori).ToString());


			_node = _root.SelectSingleNode("Sound");
			(_node as XmlElement).SetAttribute("value", m_sceneDatas.m_inputVolume.ToString());

			string _mode = null;

			for(int _i = 0;_i < m_groupNum;_i++)
			{
				_mode = GetModeByIndex(_i);
				XmlNode _getXmlNode = _root.SelectSingleNode(_mode);
				// RemoveAll clears the group's old children and attributes, so the rewritten list
				// has exactly as many entries as the mark array.
				_getXmlNode.RemoveAll();

				for(int _j = 0;_j < m_sceneDatas.m_sceneMark[_i].Length;_j++)
				{
					// Entries are named Data0, Data1, and so on, but LoadUse reads them back only
					// by position.
					XmlElement _ele = _doc.CreateElement("Data" + _j);
					_ele.SetAttribute("value", m_sceneDatas.m_sceneMark[_i][_j].ToString());

					_getXmlNode.AppendChild(_ele);
				}
			}
			_doc.Save(_pathRun);
		}
		else
		{
			//<?xml version="1.0" encoding="utf-8" ?>
			XmlNode _declaration = _doc.CreateXmlDeclaration("1.0", "utf-8", null);
			_doc.AppendChild(_declaration);

			XmlNode _root;
			_root = _doc.CreateElement("root");
			_doc.AppendChild(_root);

			CreatSingleNode(_doc, _root, "GameTime", m_sceneDatas.m_gameTime);
			CreatSingleNode(_doc, _root, "GameCount", m_sceneDatas.m_gameCount);
			CreatSingleNode(_doc, _root, "Mode", m_sceneDatas.m_mode);
			CreatSingleNode(_doc, _root, "Choose", m_sceneDatas.m_choose);
			CreatSingleNode(_doc, _root, "LightThreshold", m_sceneDatas.m_lightThreshold);
			CreatSingleNode(_doc, _root, "Orientation", (int)m_sceneDatas.m_ori);
			CreatSingleNode(_doc, _root, "Sound", m_sceneDatas.m_inputVolume);

			string _mode = null;
			for(int _i = 0;_i < m_groupNum;_i++)
			{
				_mode = GetModeByIndex(_i);
				XmlNode _getNode = _doc.CreateElement(_mode);
				_root.AppendChild(_getNode);
				for(int _j = 0;_j < m_sceneDatas.m_sceneMark[_i].Length;_j++)
				{
					XmlElement _ele = _doc.CreateElement("Data" + _j);
					_ele.SetAttribute("value", m_sceneDatas.m_sceneMark[_i][_j].ToString());

					_getNode.AppendChild(_ele);
				}
			}
			_doc.Save(_pathRun);
		}
	}


	/// <summary>
	/// 创建无子节点的节点
	/// </summary>
	/// <param name="_doc"></param>
	/// <param name="_root"></param>
	/// <param name="_eleName"></param>
	/// <param name="_value"></param>
	void CreatSingleNode(XmlDocument _doc, XmlNode _root, string _eleName, object _value)
	{
		//<GameTime value="60"/> | <GameCount value="1"/> | <Mode value="0"/>  | <LightThreshold value="90"/>
		XmlAttribute _attributeValue = _doc.CreateAttribute("value");
		// The attribute is attached empty and then filled through SetAttribute, giving an element
		// of the form <name value="..."/> under the root.
		XmlElement _eleChild = _doc.CreateElement(_eleName);
		_eleChild.SetAttributeNode(_attributeValue);
		_root.AppendChild(_eleChild);
		_eleChild.SetAttribute("value", _value.ToString());
	}

	/// <summary>
	/// 场景运行数据体
	/// </summary>
	public class CSceneRunData
	{
		/// <summary>
		/// 场景分组索引
		/// </summary>
		public int m_mode;
		/// <summary>
		/// 标记场景加载状态
		/// </summary>
		public uint[][] m_sceneMark;
		/// <summary>
		/// 场景显示方向
		/// </summary>
		public SceneBase.Orientation m_ori;
		/// <summary>
		/// 设置/应用项 0 应用，1 设置
		/// </summary>
		public int m_choose = 1;
		/// <summary>
		/// 游戏时间限制
		/// </summary>
		public int m_gameTime = 60;
		/// <summary>
		/// 游戏次数限制
		/// </summary>
		public int m_gameCount = 1;
		/// <summary>
		/// 触碰亮度(输入亮度)阈值
		/// </summary>
		public int m_lightThreshold = 90;

		/// <summary>
		/// 输入声音量
		/// </summary>
		public float m_inputVolume = 0.5f;
	}

	/// <summary>
	/// 读取摄像头设置文件
	/// </summary>
	void ReadCameraSettings()
	{
		//获取摄像头总数
		m_maxCameraCount = 0;
        // Each index without a file yields default Settings, which are counted only if their
        // usbPath is non-empty.
        UIPS3Eye.Settings _settings = null;
        m_settingsDict=new System.Collections.Generic.Dictionary<int, UIPS3Eye.Settings>();

		for(int _i = 0;_i < m_cameraSetNum;_i++)
		{
			//文件名带索引
			//缓存文件读写路径
			string _path = Application.persistentDataPath + "/ps3eye" + _i + ".json";


			if(File.Exists(_path))
			{
				//读
				StreamReader _reader = new StreamReader(_path);
				string _json = _reader.ReadToEnd();
				_reader.Close();

				_settings = JsonUtility.FromJson<UIPS3Eye.Settings>(_json);
			}
			else
			{
				_settings = new UIPS3Eye.Settings();
			}

            // The key is cameraLocation, not the file index; of two files with one location the
            // first counts. OpenDetect looks up keys 0 to count-1, so locations outside that range
            // are never opened.
            if (!string.IsNullOrEmpty(_settings.usbPath) && !m_settingsDict.ContainsKey(_settings.cameraLocation))
            {
                // Example: files 0, 1 and 2 with locations 1, 0 and 1 give keys 0 and 1 and a
                // count of 2, and file 2 is skipped as a duplicate.
                m_maxCameraCount++;
                m_settingsDict.Add(_settings.cameraLocation, _settings);
            }
		}
	}

	/// <summary>
	/// 创建探测器
	/// </summary>
	void CreatDetects()
	{
		//检查对象是否已经实例话过
		if(null != m_detectors)
		{
			// Detectors are created only once; later calls do nothing while the array exists, even
			// after StopAllDetect.
			return;
		}
		

		//创建探测器对象
		m_detectors = new PS3EyeDetector[m_maxCameraCount];
		//开启探测器
		for(int _i = 0;_i < m_maxCameraCount;_i++)
		{
			OpenDetect(_i);
		}
	}

	/// <summary>
	/// 开始探测器
	/// </summary>
	/// <param name="_index">摄像头索引</param>
	/// <param name="_fps">帧率</param>
	void OpenDetect(int _index, int _fps = 30)
	{
		// Returns quietly when the array does not exist yet and logs when the index is out of
		// range.
		if(DetectIndexIsOut(_index))
		{
			return;
		}
		// A slot with no matching cameraLocation key is left null; the per-camera calls skip it.
		if(m_settingsDict.ContainsKey(_index))
		{
			if(null == m_detectors[_index])
			{
				//获取一个默认配置的 探测器
				Detector _detector;
				// A detector is created only for an empty slot, so calling this again reconfigures
				// and restarts the existing detector.
				SandSDKWrapper.CreateDetector(Device.PS3Eye, RunningMode.ACTIVE, SandSDKWrapper.Resolution.QVGA, out _detector);
				//设置到全局探测器列表
				m_detectors[_index] = _detector as PS3EyeDetector;
			}

			//获取探测器内部配置
			Config _config;
			// Config is read, changed and written back as a whole, so fields not set here keep the
			// detector's values.
			m_detectors[_index].GetConfig(out _config);

			//手、脚模式
			_config.detectionType = (uint)DETECT_FLAG.DETECTION_OCCLUSION_ENVELOPE;

			// Radii and the occlusion threshold are fixed here; only the light threshold comes
			// from the saved slider value.
			_config.occlusionRadius = 10;
			_config.occlusionThreshold = 20;
			_config.lightRadius = 10;
			_config.lightThreshold = (uint)m_sceneDatas.m_lightThreshold;


			//多点映射相关
			_config.kc.effective = 1;
			_config.rotate = m_settingsDict[_index].rotate;
			// Corners are normalised to 0–1. Rotations 1 and 3 swap width and height: with width
			// 320, height 240 and tl (32,24), rotate 0 gives (0.1, 0.1) and rotate 1 gives
			// (32/240, 24/320). Any other value keeps the corners returned by GetConfig.
			switch(_config.rotate)
			{
				case 0:
				case 2:
					_config.kc.corners[0].x = m_settingsDict[_index].tl.x / m_settingsDict[_index].width;
					_config.kc.corners[0].y = m_settingsDict[_index].tl.y / m_settingsDict[_index].height;
					_config.kc.corners[1].x = m_settingsDict[_index].tr.x / m_settingsDict[_index].width;
					_config.kc.corners[1].y = m_settingsDict[_index].tr.y / m_settingsDict[_index].height;
					_config.kc.corners[2].x = m_settingsDict[_index].bl.x / m_settingsDict[_index].width;
					_config.kc.corners[2].y = m_settingsDict[_index].bl.y / m_settingsDict[_index].height;
					_config.kc.corners[3].x = m_settingsDict[_index].br.x / m_settingsDict[_index].width;
					_config.kc.corners[3].y = m_settingsDict[_index].br.y / m_settingsDict[_index].height;
					break;
				case 1:
				case 3:
					_config.kc.corners[0].x = m_settingsDict[_index].tl.x / m_settingsDict[_index].height;
					_config.kc.corners[0].y = m_settingsDict[_index].tl.y / m_settingsDict[_index].width;
					_config.kc.corners[1].x = m_settingsDict[_index].tr.x / m_settingsDict[_index].height;
					_config.kc.corners[1].y = m_settingsDict[_index].tr.y / m_settingsDict[_index].width;
					_config.kc.corners[2].x = m_settingsDict[_index].bl.x / m_settingsDict[_index].height;
					_config.kc.corners[2].y = m_settingsDict[_index].bl.y / m_settingsDict[_index].width;
					_config.kc.corners[3].x = m_settingsDict[_index].br.x / m_settingsDict[_index].height;
					_config.kc.corners[3].y = m_settingsDict[_index].br.y / m_settingsDict[_index].width;
					break;
			}

			//设置探测器配置
			ResultCode _r = m_detectors[_index].SetConfig(_config);
			// Result codes here and below are logged only; the following steps run whatever they
			// return.
			Debug.Log(_r);

			//开启摄像头捕获
			_r = m_detectors[_index].Run(SandSDKWrapper.Resolution.QVGA, _fps, m_settingsDict[_index].usbPath);

			//获取和设置摄像头参数
			CameraProperty _camProperty;
			// The live camera properties are read after Run starts capture, then flip, gain and
			// exposure from the file override them.
			m_detectors[_index].GetCamProperties(out _camProperty, true);

			if(m_settingsDict[_index].hFlip)
			{
				_camProperty.hFlip = 1;
			}
			else
			{
				_camProperty.hFlip = 0;
			}

			if(m_settingsDict[_index].vFlip)
			{
				_camProperty.vFlip = 1;
			}
			else
			{
				_camProperty.vFlip = 0;
			}
			_camProperty.gain = m_settingsDict[_index].gain;
			_camProperty.exposure = m_settingsDict[_index].exposure;

			//设置摄像机参数
			_r = m_detectors[_index].SetCamProperties(_camProperty);
			Debug.Log(_r);
		}
		else
		{
			Debug.Log("Can not find setting!");
		}
	}
	/// <summary>
	/// 检查探测器数组访问的索引是否越界
	/// </summary>
	/// <param name="_index"></param>
	/// <returns>索引值合法 false</returns>
	bool DetectIndexIsOut(int _index)
	{
		// Returns true for an unusable index: quietly when the array does not exist, and with a
		// log message when the index is out of range.
		if(null == m_detectors)
		{
			return true;
		}
		if(_index < 0 || _index >= m_detectors.Length)
		{
			Debug.Log("Camera array index is out of range!");
			return true;
		}
		return false;
	}
	/// <summary>
	/// 保存当前界面选定的场景
	/// </summary>
	void SaveSceneRunData(int _mode)
	{
		//新建{场景名列表}
		if(null == m_itemToggles)
		{
			// Returns when no list has been built; the first group selection passes m_modeOld of
			// -2 and so also returns here.
			return;
		}
		if(_mode < 0 || _mode >= m_groupNum)
		{
			return;
		}

		// The toggles still belong to the previous group's list, because OnGroupToggleDown calls
		// this before GenerateItems.
		for(int _i = 0;_i < m_itemToggles.Length;_i++)
		{
			if(m_itemToggles[_i].isOn)
			{
				m_sceneDatas.m_sceneMark[_mode][_i] = 1;
			}
			else{
				m_sceneDatas.m_sceneMark[_mode][_i] = 0;
			}
		}
	}
	/// <summary>
	/// 保存运行数据
	/// </summary>
	void SaveDataFull()
	{
		// Rebuilds the active list from the on-screen toggles when a list exists, and otherwise
		// from the saved marks of the current group.
		m_actSceneNames.Clear();
		if(null != m_itemToggles)
		{
			for(int _i = 0;_i < m_itemToggles.Length;_i++)
			{
				if(m_itemToggles[_i].isOn)
				{
					m_sceneDatas.m_sceneMark[m_sceneDatas.m_mode][_i] = 1;
					m_actSceneNames.Add(m_sceneNames[m_sceneDatas.m_mode][_i]);
				}
				else
				{
					m_sceneDatas.m_sceneMark[m_sceneDatas.m_mode][_i] = 0;
				}
			}
		}
		else
		{
			for(int _i = 0;_i < m_sceneNames[m_sceneDatas.m_mode].Length;_i++)
			{
				if(m_sceneDatas.m_sceneMark[m_sceneDatas.m_mode][_i] > 0)
				{
					m_actSceneNames.Add(m_sceneNames[m_sceneDatas.m_mode][_i]);
				}
			}
		}


		string _inputString;
		//取游戏时间数值
		_inputString = m_uiTimeInputField.text;
        
		if(!string.IsNullOrEmpty(_inputString))
		{
			// The field holds minutes and is stored as seconds, so "3" becomes 180; an empty field
			// keeps the previous value.
			m_sceneDatas.m_gameTime = int.Parse(_inputString) * 60;
		}
		//取次数数值
		_inputString = m_uiCountInputField.text;
		if(!string.IsNullOrEmpty(_inputString))
		{
			m_sceneDatas.m_gameCount = int.Parse(_inputString);
		}
		//记为应用
		m_sceneDatas.m_choose = 0;

		WriteXml();
	}

	/// <summary>
	/// 初始化过场效果
	/// </summary>
	void InitCutScene()
	{
		// The SDK and driver are initialised here, once per run, before any detector is created.
		Random.InitState(System.DateTime.Now.Millisecond);
		DG.Tweening.DOTween.Init(false, false, DG.Tweening.LogBehaviour.ErrorsOnly);

		SandSDKWrapper.InitLib();
		PS3EyeDetector.InitPS3eyeDriver();

		// With no selected scenes, or with no camera counted, no detector is opened and no scene
		// is loaded.
		if(m_actSceneNames.Count > 0)
		{
			if(m_maxCameraCount <= 0)
			{
				Debug.Log("MaxCamerCount:" + m_maxCameraCount);
				return;
			}

			//创建探测器对象
			CreatDetects();

			//开始第一个场景
			m_actSceneIndex = CutScene();

			//只有一个场景设为NOT“无过场模式”
			if(m_actSceneNames.Count < 2)
			{
				// With a single scene the mode becomes NOT, and SetCutMode never changes NOT, so
				// the timer and count never switch scenes.
				m_cutMode = SceneBase.CutMode.NOT;
			}
		}
	}

	/// <summary>
	/// 分组选中按钮按下处理
	/// </summary>
	/// <param name="_mode"></param>
	void OnGroupToggleDown(int _mode)
	{
		// Only a toggle turning on acts; a toggle turning off is ignored.
		if(m_groupToggles[_mode].isOn)
		{
			m_sceneDatas.m_mode = _mode;
			if(m_sceneDatas.m_mode != m_modeOld){
				// Example: moving from group 0 to group 2 stores the visible toggles into group
				// 0's marks, builds group 2's list, then records 2 as the old mode.
				SaveSceneRunData(m_modeOld);
				GenerateItems();
			}
			m_modeOld = m_sceneDatas.m_mode;
		}
	}

	/// <summary>
	/// 获取数据
	/// </summary>
	public Circle[][] GetInput()
	{
		//摄像头数组索引顺序为基于 Unity 场景坐标系 X正方向为 从左向右 Y正方向为 从下向上

		//相机数量个探测输入的 输入 List
		var _inputLs = new Circle[m_maxCameraCount][];

		//循环每一个探测器
		for(int _i = 0;_i < m_maxCameraCount;_i++)
		{
			// A camera whose location has no slot leaves that detector null; it gives no input.
			if(null == m_detectors[_i])
			{
				continue;
			}
			BufferedOcclusionResult _result;
			m_detectors[_i].GeBufferedOcclusionResults(out _result);
			if(_result.frameNum > 0)
			{

				string _temp = "FrameNum:" + _result.frameNum + "     DeltaTime:" + Time.deltaTime + "\r\n";
				for(int _j = 0;_j < _result.frameNum;_j++)
				{
					_temp += "oclusionResult" + _j + ":\r\n";
					for(int _k = 0;_k < _result.oclusionResult[_j].envelopeNum;_k++)
					{
						_temp += "X:" + _result.oclusionResult[_j].envelope[_k].x + "   Y:" + _result.oclusionResult[_j].envelope[_k].y + ";\r\n";
					}
				}


				//目标数量
				int _targetNum = _result.oclusionResult[0].envelopeNum;
				if(_targetNum > 0)
				{
					//Circle[] 创建
					_inputLs[_i] = new Circle[_targetNum];

					//压入探测器数据
					int _kept = 0;
					for(int _j = 0;_j < _targetNum;_j++)
					{
                        // Points outside the 0..1 camera frame are dropped; the array is cut to
                        // the points kept below.
                        if (_result.oclusionResult[0].envelope[_j].x < 0f ||
                            _result.oclusionResult[0].envelope[_j].x > 1f ||
                            _result.oclusionResult[0].envelope[_j].y < 0f ||
                            _result.oclusionResult[0].envelope[_j].y > 1f)
                        {
                            continue;
                        }
						_inputLs[_i][_kept++] = CaculateInputByCameraIndex(_result.oclusionResult[0].envelope[_j], _i);
					}
					// The array is cut to the points kept: 4 points with one at x 1.2 leave a
					// length of 3, and if all are dropped the slot holds an empty array rather
					// than null.
					System.Array.Resize(ref _inputLs[_i], _kept);
				}
			}
		}
		return _inputLs;
	}
	/// <summary>
	/// 计算原始坐标数据
	/// </summary>
	/// <param name="_cir"></param>
	/// <param name="_index"></param>
	/// <returns></returns>
	Circle CaculateInputByCameraIndex(Circle _cir, int _index)
	{
		// Cameras split the width into equal strips: with 3 cameras, camera 1 at x 0.5 maps to (1
		// + 0.5)/3 = 0.5. y and r pass through unchanged.
		Circle _result = new Circle();
		//单屏宽度
		float _one = 1.0f / m_maxCameraCount;
		_result.x = _one * (_index + _cir.x);
		_result.y = _cir.y;
		_result.r = _cir.r;

		return _result;
	}


	/// <summary>
	/// 关闭指定探测器
	/// </summary>
	/// <param name="_index"></param>
	public void StopDetect(int _index)
	{
		// Out-of-range indexes and empty slots are skipped.
		if(DetectIndexIsOut(_index) || null == m_detectors[_index])
		{
			return;
		}
		m_detectors[_index].Stop();
	}
	/// <summary>
	/// 关闭所有探测器
	/// </summary>
	public void StopAllDetect()
	{
		for(int _i = 0;_i < m_maxCameraCount;_i++)
		{
			StopDetect(_i);
		}
        // With the count at 0, GetInput returns an empty array and the loops in the setters below
        // run zero times.
        m_maxCameraCount = 0;
	}
	/// <summary>
	/// 设置亮度阈值
	/// </summary>
	/// <param name="_threshold"></param>
	/// <remarks>全体设定</remarks>
	public void SetLightThreshold(uint _threshold)
	{
		// Applies the value to indexes 0 to count−1; the single-index overload skips empty slots.
		for(int _i = 0;_i < m_maxCameraCount;_i++)
		{
			SetLightThreshold(_threshold, _i);
		}
	}
	/// <summary>
	/// 设置亮度阈值
	/// </summary>
	/// <param name="_threshold"></param>
	/// <param name="_index"></param>
	public void SetLightThreshold(uint _threshold, int _index)
	{
		if(DetectIndexIsOut(_index) || null == m_detectors[_index])
		{
			return;
		}
		// Changes only this field and writes the rest of the config back unchanged.
		Config _config;
		m_detectors[_index].GetConfig(out _config);
		_config.lightThreshold = _threshold;
		m_detectors[_index].SetConfig(_config);
	}
	/// <summary>
	/// 设置遮挡阈值
	/// </summary>
	/// <param name="_threshold"></param>
	/// <remarks>全体设定</remarks>
	public void SetOcclusionThreshold(uint _threshold)
	{
		// Loops over every counted camera through the single-index overload.
		for(int _i = 0;_i < m_maxCameraCount;_i++)
		{
			SetOcclusionThreshold(_threshold, _i);
		}
	}
	/// <summary>
	/// 设置遮挡阈值
	/// </summary>
	/// <param name="_threshold"></param>
	/// <param name="_index"></param>
	public void SetOcclusionThreshold(uint _threshold, int _index)
	{
		if(DetectIndexIsOut(_index) || null == m_detectors[_index])
		{
			return;
		}
		// Read-modify-write, so only the occlusion threshold changes.
		Config _config;
		m_detectors[_index].GetConfig(out _config);
		_config.occlusionThreshold = _threshold;
		m_detectors[_index].SetConfig(_config);
	}
	/// <summary>
	/// 设置遮挡半径
	/// </summary>
	/// <param name="_radius"></param>
	/// <remarks>全体设定</remarks>
	public void SetOcclusionRadius(uint _radius)
	{
		// Loops over every counted camera through the single-index overload.
		for(int _i = 0;_i < m_maxCameraCount;_i++)
		{
			SetOcclusionRadius(_radius, _i);
		}
	}

	/// <summary>
	/// 设置遮挡半径
	/// </summary>
	/// <param name="_radius"></param>
	/// <param name="_index"></param>
	public void SetOcclusionRadius(uint _radius, int _index)
	{
		if(DetectIndexIsOut(_index) || null == m_detectors[_index])
		{
			return;
		}
		// Read-modify-write, so only the occlusion radius changes.
		Config _config;
		m_detectors[_index].GetConfig(out _config);
		_config.occlusionRadius = _radius;
		m_detectors[_index].SetConfig(_config);
	}
	/// <summary>
	/// 设置亮度半径
	/// </summary>
	/// <param name="_radius"></param>
	/// <remarks>全体设定</remarks>
	public void SetLightRadius(uint _radius)
	{
		// Loops over every counted camera through the single-index overload.
		for(int _i = 0;_i < m_maxCameraCount;_i++)
		{
			SetLightRadius(_radius, _i);
		}
	}
	/// <summary>
	/// 设置亮度半径
	/// </summary>
	/// <param name="_radius"></param>
	/// <param name="_index"></param>
	public void SetLightRadius(uint _radius, int _index)
	{
		if(DetectIndexIsOut(_index) || null == m_detectors[_index])
		{
			return;
		}
		// Read-modify-write, so only the light radius changes.
		Config _config;
		m_detectors[_index].GetConfig(out _config);
		_config.lightRadius = _radius;
		m_detectors[_index].SetConfig(_config);
	}
	/// <summary>
	/// 设置探测类型
	/// </summary>
	/// <param name="_type"></param>
	public void SetDetectionType(DETECT_FLAG _type)
	{
		// Loops over every counted camera through the single-index overload.
		for(int _i = 0;_i < m_maxCameraCount;_i++)
		{
			SetDetectionType(_type, _i);
		}
	}

	/// <summary>
	/// 设置探测类型
	/// </summary>
	/// <param name="_type"></param>
	public void SetDetectionType(DETECT_FLAG _type, int _index)
	{
		if(DetectIndexIsOut(_index) || null == m_detectors[_index])
		{
			return;
		}
		// Read-modify-write, so only the detection type changes.
		Config _config;
		m_detectors[_index].GetConfig(out _config);
		_config.detectionType = (uint)_type;
		m_detectors[_index].SetConfig(_config);
	}

	/// <summary>
	/// 重新开启探测器
	/// </summary>
	/// <param name="_res"></param>
	/// <param name="_fps"></param>
	public void RunDetector(SandSDKWrapper.Resolution _res, int _fps)
	{
		// Restarts capture on every counted camera with the given resolution and frame rate.
		for(int _i = 0;_i < m_maxCameraCount;_i++)
		{
			RunDetector(_res, _fps, _i);
		}
	}
	public void RunDetector(SandSDKWrapper.Resolution _res, int _fps, int _index)
	{
		if(DetectIndexIsOut(_index) || null == m_detectors[_index])
		{
			return;
		}

		//开启摄像头捕获
		m_detectors[_index].Run(_res, _fps, m_settingsDict[_index].usbPath);
	}

	/// <summary>
	/// 设置过场模式
	/// </summary>
	/// <param name="_mode"></param>
	public void SetCutMode(SceneBase.CutMode _mode)
	{
		// NOT is sticky: once set, the requested mode is ignored, but the matching counter is
		// still reset below.
		if(m_cutMode != SceneBase.CutMode.NOT)
		{
			m_cutMode = _mode;
		}

		switch(m_cutMode)
		{
			case SceneBase.CutMode.TIME:
				// The timer restarts from the configured seconds, which also clears the loading
				// text that UpdateUiTime shows once time runs out.
				m_nowTime = m_sceneDatas.m_gameTime;
				break;
			case SceneBase.CutMode.COUNT:

				// The remaining count restarts from the configured number; modes other than TIME
				// and COUNT leave both counters unchanged.
				m_nowCount = m_sceneDatas.m_gameCount;
				break;
		}
	}

	public void SetOrientation(SceneBase.Orientation _ori)
	{
		// Outside TIME mode all four time displays are hidden, whatever the orientation.
		if(m_cutMode != SceneBase.CutMode.TIME)
		{
			m_timeText_landscape.gameObject.SetActive(false);
			m_timeImage_landscape.gameObject.SetActive(false);
			m_timeText_portrait.gameObject.SetActive(false);
			m_timeImage_portrait.gameObject.SetActive(false);
			return;
		}

		// Orientation values other than these two leave the displays as they are.
		switch(_ori)
		{
			case SceneBase.Orientation.LANDSCAPE:
				m_timeText_landscape.gameObject.SetActive(true);
				m_timeImage_landscape.gameObject.SetActive(true);
				m_timeText_portrait.gameObject.SetActive(false);
				m_timeImage_portrait.gameObject.SetActive(false);
				break;
			case SceneBase.Orientation.PORTRAIT:
				m_timeText_portrait.gameObject.SetActive(true);
				m_timeImage_portrait.gameObject.SetActive(true);
				m_timeText_landscape.gameObject.SetActive(false);
				m_timeImage_landscape.gameObject.SetActive(false);
				break;
		}
	}
	/// <summary>
	/// 获取画面方向设定
	/// </summary>
	/// <returns></returns>
	public SceneBase.Orientation GetPlayerOrientation()
	{
		return m_sceneDatas.m_ori;
	}

	/// <summary>
	/// 获取时间设定数值
	/// </summary>
	/// <returns></returns>
	public float GetSetTime()
	{
		// The value is in seconds, as set by SaveDataFull.
		return m_sceneDatas.m_gameTime;
	}

	/// <summary>
	/// 游戏开始
	/// </summary>
	/// <returns>是否切换场景</returns>
	public bool OnGameStart()
	{
		// Example with a count of 3: the first call leaves 2, the second leaves 1, and the third
		// switches scene and returns true. The count is not restored until SetCutMode runs again.
		if(m_cutMode != SceneBase.CutMode.COUNT)
		{
			return false;
		}
		if(m_nowCount > 1)
		{
			m_nowCount -= 1;
			return false;
		}

		m_actSceneIndex = CutScene();
		return true;
	}

	/// <summary>
	/// 在关场模式下调用游戏开始的处理
	/// </summary>
	/// <param name="_sceneName"></param>
	/// <param name="_pass"></param>
	public void OnLvGameStart(string _sceneName, bool _pass)
	{
		// Acts only in LEVEL or NOT mode. A pass moves to the next scene in the list; otherwise a
		// named scene loads while the list position stays the same.
		if(m_cutMode != SceneBase.CutMode.LEVEL && m_cutMode != SceneBase.CutMode.NOT)
		{
			return;
		}

		if(_pass)
		{
			m_actSceneIndex = CutScene();
		}
		else if(!string.IsNullOrEmpty(_sceneName))
		{
			CutSceneLvByName(_sceneName);
		}

	}

	/// <summary>
	/// 切换回manager
	/// </summary>
	public void OnEmptySceneInit()
	{
		// Destroying this object runs OnDestroy, which stops the detectors and writes RunData.xml.
		SceneManager.LoadSceneAsync(m_managerSceneName);
		Destroy(this.gameObject);
	}
	/// <summary>
	/// 设定结束
	/// </summary>
	public void OnSettingComplete()
	{
		SceneManager.LoadSceneAsync(m_emptySceneName);
	}

	/// <summary>
	/// 操作调整按钮单击
	/// </summary>
	public void OnSettingButtonDown()
	{
		if(!m_isVerify)
		{
			return;
		}
		// The driver is uninitialised before the settings are saved and the debug scene loads.
		PS3EyeDetector.UninitPS3eyeDriver();

		SaveDataFull();
		CutDebugScene();
	}

	/// <summary>
	/// 二重画面调整按钮单击
	/// </summary>
	public void OnTwoDisplayAdjButtonDown()
	{
		if(!m_isVerify)
		{
			return;
		}
		// Saves the selection first, so the adjustment scene and the next start see the current
		// settings.
		SaveDataFull();
		CutTwoDisplayAdjScene();
	}

	/// <summary>
	/// 三重画面调整按钮单击
	/// </summary>
	public void OnThreeDisplayAdjButtonDown()
	{
		if(!m_isVerify)
		{
			return;
		}
		SaveDataFull();
		CutThreeDisplayAdjScene();
	}


	/// <summary>
	/// 请选择切换
	/// </summary>
	public void OnSelect()
	{
		if(!m_isVerify)
		{
			return;
		}
		bool _b = m_uiSelectToggle.isOn;
		// Every row follows the select-all toggle; rows exist once a group has been chosen.
		for(int _i = 0;_i < m_itemToggles.Length;_i++)
		{
			m_itemToggles[_i].isOn = _b;
		}
	}

	/// <summary>
	/// 输入按钮对应的按下事件
	/// </summary>
	public void OnInputButtonDown()
	{
		if(!m_isVerify)
		{
			return;
		}
		// The listener is removed before the run starts, so this button can start a run only once
		// for this object.
		m_uiInputButton.onClick.RemoveAllListeners();
		SaveDataFull();
		InitCutScene();
	}

	/// <summary>
	/// 验证输入
	/// </summary>
	public void OnVerifyInput()
	{
		string _appCodeStr, _errorMsgStr;
		string _regFilePath = Application.persistentDataPath + "/" + m_registerFileName;

		_appCodeStr = m_registerInputField.text;

		// On success, the accepted code is written to the same file that ReadReg reads on the next
		// start.
		ResultCode _rc = SandSDKWrapper.ValidateLib(_appCodeStr, out _errorMsgStr);
		if(_rc == ResultCode.SUCCESS)
		{
			VerifySuccess();

			//写文件
			FileStream _fs = new FileStream(_regFilePath, FileMode.OpenOrCreate);
			StreamWriter _sw = new StreamWriter(_fs);
			_sw.WriteLine(_appCodeStr);
			_sw.Close();
			_fs.Close();
		}
		else
		{
			// A rejected code clears the field and shows the error image; m_isVerify stays false.
			m_registerInputField.text = string.Empty;
			m_registerErrorImage.SetActive(true);
		}
	}
	/// <summary>
	/// These handlers pass fixed group indexes that match the order of m_groupToggles and
	/// GetModeByIndex.
	/// </summary>
	public void OnGroundToggle()
	{
		OnGroupToggleDown(0);
	}
	public void OnWallToggle()
	{
		OnGroupToggleDown(1);
	}
	public void OnSlideToggle()
	{
		OnGroupToggleDown(2);
	}
	public void OnTrampolineToggle()
	{
		OnGroupToggleDown(3);
	}
	public void OnSandToggle()
	{
		OnGroupToggleDown(4);
	}
	public void OnRCToggle()
	{
		OnGroupToggleDown(5);
	}
	public void OnDisplaysToggle()
	{
		OnGroupToggleDown(6);
	}

	/// <summary>
	/// 获取音量
	/// </summary>
	/// <returns> |-1 错误</returns>
	public float GetSoundVolume()
	{
		// Returns -1 when the run data has not been created.
		if(null == m_sceneDatas)
		{
			return -1;
		}
		else
		{
			return m_sceneDatas.m_inputVolume;
		}
	}

	/// <summary>
	/// 设置音量
	/// </summary>
	/// <param name="_value"></param>
	public void SetSoundVolume(float _value)
	{
		if(null != m_sceneDatas)
		{
			// The value is only stored in memory and reaches RunData.xml at the next WriteXml.
			m_sceneDatas.m_inputVolume = _value;
		}
	}
	/// <summary>
	/// 退出程序
	/// </summary>
	public void OnExitButtonDown()
	{
		Application.Quit();
	}

	/// <summary>
	/// 开关设置面板
	/// </summary>
	public void OnShowSetPanelButtonDown()
	{
		// Switches the settings panel between shown and hidden.
		if(m_settingPanelObj.activeSelf)
		{
			m_settingPanelObj.SetActive(false);
		}
		else
		{
			m_settingPanelObj.SetActive(true);
		}
	}

	/// <summary>
	/// 亮度滑动条处理
	/// </summary>
	public void OnLightThresholdSliderChange()
	{
		// The slider value is truncated to an integer. It reaches a detector only when OpenDetect
		// runs, or through SetLightThreshold.
		m_sceneDatas.m_lightThreshold = (int)m_lightThresholdSlider.value;
		m_lightThresholdText.text = m_sceneDatas.m_lightThreshold.ToString();
	}

	/// <summary>
	/// 屏幕方向复选框按下处理
	/// </summary>
	public void OnOrientationToggleDown()
	{
		// On means portrait and off means landscape; the value is saved at the next WriteXml.
		if(m_orientationToggle.isOn)
		{
			m_sceneDatas.m_ori = SceneBase.Orientation.PORTRAIT;
		}
		else
		{
			m_sceneDatas.m_ori = SceneBase.Orientation.LANDSCAPE;
		}
	}

	/// <summary>
	/// 游戏界面选择
	/// </summary>
	public void ChooseScene()
	{
		m_cutScene = true;
		// Choose 1 makes the next VerifySuccess show the menu instead of starting at once; the
		// file is written before the empty scene loads.
		m_sceneDatas.m_choose = 1;
		WriteXml();
		SceneManager.LoadSceneAsync(m_emptySceneName);
	}

	/// <summary>
	/// 切换下一场
	/// </summary>
	/// <remarks>TIME模式下使用</remarks>
	public void StopTimeCutModeScene()
	{

		// Moves on at once without waiting for the timer; m_nowTime is reset only by the next
		// SetCutMode.
		m_actSceneIndex = CutScene();
	}
	/// <summary>
	/// 切换下一回合
	/// </summary>
	/// <remarks>COUNT模式下使用</remarks>
	public void StopCountCutModeScene()
	{
		// A count of 0 makes the next OnGameStart switch scene.
		m_nowCount = 0f;
	}
	/// <summary>
	/// 获取激活的场景数
	/// </summary>
	/// <returns>激活的场景数 小于0错误</returns>
	public int GetActiceSceneNum()
	{
		if(null != m_actSceneNames)
		{
			return m_actSceneNames.Count;
		}
		// Returns -1 only before Init has created the list.
		return -1;
	}
}
