/*
 * Base MonoBehaviour for game scenes that drives the shared controller on "SceneManagerCanvas" and
 * turns its detections into per-frame input. Start configures detection, cut mode and orientation,
 * computes the output size, and sets up the optional add-mode manager and hit sound. Each Update
 * rebuilds the input list, handles the F1, C, U and D keys, and runs a two-state timer. Input
 * moves NOPLAY to PLAY, and a long enough stretch without input moves it back.
 */
using static SandSDKWrapper;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class SceneBase : MonoBehaviour
{
    public enum GameState
    {
        PLAY, NOPLAY
    };

    public enum Orientation
    {
        LANDSCAPE, PORTRAIT
    }

    public enum CutMode
    {
        NOT, TIME, COUNT, LEVEL, NULL = 99
    };

    /// <summary>
    /// Seconds of input needed in NOPLAY before ToPlay runs. It is hidden from the Inspector, so it
    /// stays 0 unless set in code, and then one frame with input is enough.
    /// </summary>
    [HideInInspector]
    public float m_playTime;

    [Tooltip("啟用遊戲時間")]
    public float m_noPlayTime = 10.0f;
    [Tooltip("偵測模式設定")]
    public DETECT_FLAG m_DetectFlag = DETECT_FLAG.DETECTION_OCCLUSION_ENVELOPE;
    [Tooltip("遊戲模式設定")]
    public CutMode m_cutMode = CutMode.TIME;
    [Tooltip("鏡頭解析度設定")]
    public SandSDKWrapper.Resolution m_resolution;
    [Tooltip("遊戲方向設定")]
    public Orientation m_orient;
    [Tooltip("鏡頭偵測的偵率")]
    public int m_fps = 30;
    [Tooltip("遮蔽靈敏度,範圍0~255 此值越大,遊戲劇烈遮擋時越會判斷為有輸入;反之則相反")]
    public uint m_threshold = 20;
    [Tooltip("遮蔽偵測的精準度設定 此值越大,越不會有邊緣破碎的雜訊;反之則相反")]
    public uint m_radius = 10;
    [Tooltip("是否有打擊聲")]
    public bool m_hasSound = true;

    private float m_nowNoPlayTime;

    private float m_nowPlayTime;

    private GameState m_state = GameState.NOPLAY;
    private AllSceneCtrl m_ASC;

    private AudioSource m_inputSound;

    /// <summary>
    /// Start always overwrites this default with either the render texture size or the screen size.
    /// </summary>
    private Vector2 m_outputSize = new Vector2(1024, 768);

    private bool m_skipGame = false;

    /// <summary>
    /// Holds only the current frame's detections, because Update clears it first; subclass Update
    /// overrides should call base.Update before reading InputData.
    /// </summary>
    protected List<Circle> m_inputs;

    public GameState GamePlayState
    {
        get { return m_state; }
    }

    public List<Circle> InputData
    {
        get { return m_inputs; }
    }

    public Vector2 OutputSize
    {
        get { return m_outputSize; }
    }

    private AddModeManager m_addManager = null;
    public AddModeManager AddManager
    {
        get { return m_addManager; }
    }

    private uint m_score = 0;
    public uint Score
    {
        get { return m_score; }
    }


    protected virtual void Start()
    {
        // Restores normal time, since the C skip key sets timeScale to 0.
        Time.timeScale = 1.0f;
        m_inputs = new List<Circle>();
        FindAllSceneCtrl();
        m_ASC.SetDetectionType(m_DetectFlag);
        m_ASC.RunDetector(m_resolution, m_fps);
        m_ASC.SetCutMode(m_cutMode);
        m_ASC.SetOrientation(m_orient);

        // Occlusion modes set both radius and threshold, light modes set only radius, and any
        // other flag sets neither.
        switch (m_DetectFlag)
        {
            case DETECT_FLAG.DETECTION_OCCLUSION_ENCLOSURE:
            case DETECT_FLAG.DETECTION_OCCLUSION_ENVELOPE:
                m_ASC.SetOcclusionRadius(m_radius);
                m_ASC.SetOcclusionThreshold(m_threshold);
                break;
            case DETECT_FLAG.DETECTION_LIGHT_ENCLOSURE:
            case DETECT_FLAG.DETECTION_LIGHT_ENVELOPE:
                m_ASC.SetLightRadius(m_radius);
                break;
        }
        
        if (Camera.main.targetTexture != null)
        {
            GameObject quadFull = GameObject.Find("QuadFull");
            m_outputSize.x = Camera.main.targetTexture.width;
            if (quadFull != null) {
                Main main = quadFull.GetComponent<Main>();
                Debug.Log("QuadFull Found!");
                float offsetX = main.settingsInstance.offset;
                int cnt = main.cnt;
                // The width is narrowed by the offset once per extra view. Example: width 3072 and
                // offset 100 give 2972 for cnt 2 and 2872 for cnt 3; any other cnt keeps 3072.
                if (cnt == 2){ m_outputSize.x = Camera.main.targetTexture.width - offsetX; }
                else if (cnt == 3) { m_outputSize.x = Camera.main.targetTexture.width - offsetX*2.0f; }
                Debug.Log("m_outputSize.x:" + m_outputSize.x + "Camera.main.targetTexture.width:" + Camera.main.targetTexture.width + "SettingOffset:" + offsetX);
            }
           m_outputSize.y = Camera.main.targetTexture.height;
        }
        else
        {
            m_outputSize.x = Screen.width;
            m_outputSize.y = Screen.height;
        }

        m_addManager = GetComponent<AddModeManager>();
        if (m_addManager != null)
        {
            m_addManager.Init(this);
        }

        if (m_hasSound)
        {
            GameObject soundPrefab = Resources.Load<GameObject>("SceneManager/Prefabs/InputSound");
            GameObject soundObject = Instantiate(soundPrefab, transform);
            m_inputSound = soundObject.GetComponent<AudioSource>();
            // Starts at the volume stored in the controller, which SetInputSound updates on every
            // change.
            m_inputSound.volume = m_ASC.GetSoundVolume();
        }
    }

    protected virtual void Update()
    {
        //PlayManager
        m_inputs.Clear();

        SceneButtonInput();

        // m_skipGame is private and only the C key sets it, so after a skip this component stops
        // gathering input and updating its timers.
        if (m_skipGame)
        {
            return;
        }

        SetInputSound();

        // Null rows of the jagged array are skipped; the remaining circles are flattened into
        // m_inputs in order.
        Circle[][] cameraInputs = m_ASC.GetInput();
        if (cameraInputs != null)
        {
            for (int i = 0; i < cameraInputs.Length; i++)
            {
                if (cameraInputs[i] == null)
                {
                    continue;
                }
                for (int j = 0; j < cameraInputs[i].Length; j++)
                {
                    m_inputs.Add(cameraInputs[i][j]);
                }
            }
        }

        if (m_inputs.Count > 0)
        {
            if (m_hasSound && !m_inputSound.isPlaying)
            {
                m_inputSound.Play();
            }
            if (m_state == GameState.PLAY)
            {
                m_nowNoPlayTime = 0;
            }
            else
            {
                m_nowPlayTime += Time.deltaTime;
            }
        }
        else
        {
            if (m_state == GameState.PLAY)
            {
                m_nowNoPlayTime += Time.deltaTime;
            }
        }

        // With the default m_noPlayTime of 10, any input in PLAY resets the count, and more than
        // 10 s without input moves to NOPLAY. In NOPLAY, m_nowPlayTime grows only on frames with
        // input.
        if (m_state == GameState.PLAY && m_nowNoPlayTime > m_noPlayTime)
        {
            ToNoPlay();
        }
        else if (m_nowPlayTime > m_playTime)
        {
            ToPlay();
        }
    }

    private void SceneButtonInput()
    {
        if (m_ASC == null)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.F1))
        {
            m_ASC.ChooseScene();//sceneCtrol
        }

        if (Input.GetKeyDown(KeyCode.C))
        {
            // Skipping needs at least two active scenes and a switching mode (TIME, COUNT or LEVEL);
            // otherwise the key is ignored.
            if (m_ASC.GetActiceSceneNum() <= 1 || m_cutMode == CutMode.NOT || m_cutMode == CutMode.NULL)
            {
                return;
            }

            m_skipGame = true;
            // Freezing time stops the deltaTime-based timers above until a scene's Start sets it
            // back to 1.
            Time.timeScale = 0;

            switch (m_cutMode)
            {
                case CutMode.TIME:
                    m_ASC.StopTimeCutModeScene();
                    break;
                case CutMode.COUNT:
                    m_ASC.StopCountCutModeScene();
                    // COUNT mode starts the game through the controller right after stopping the
                    // scene, and ignores the returned value.
                    OnGameStart();
                    break;
                case CutMode.LEVEL:
                    SkipLvGame();
                    break;
            }
        }
    }

    private void SetInputSound()
    {
        if (!m_hasSound)
        {
            return;
        }

        // Holding U or D changes the volume by 0.01 per frame and stores the new value in the
        // controller each time.
        if (Input.GetKey(KeyCode.U))
        {
            m_inputSound.volume += 0.01f;
            m_ASC.SetSoundVolume(m_inputSound.volume);
        }
        else if (Input.GetKey(KeyCode.D))
        {
            m_inputSound.volume -= 0.01f;
            m_ASC.SetSoundVolume(m_inputSound.volume);
        }
    }

    /// <summary>
    /// Empty hook that the C key calls in LEVEL mode; subclasses supply the level-skip behaviour.
    /// </summary>
    protected virtual void SkipLvGame()
    {
    }

    protected virtual void ToPlay()
    {
        CutToPlayState();
    }

    protected virtual void ToNoPlay()
    {
        CutToNoPlayState();
    }

    /// <summary>
    /// Both timers are reset, so the next switch needs a fresh stretch of time counted from zero.
    /// </summary>
    public void CutToPlayState()
    {
        m_state = GameState.PLAY;
        m_nowNoPlayTime = 0;
        m_nowPlayTime = 0;
    }

    public void CutToNoPlayState()
    {
        m_state = GameState.NOPLAY;
        m_nowPlayTime = 0;
        m_nowNoPlayTime = 0;
    }

    #region GameScore

    public bool OnGameStart()
    {
        FindAllSceneCtrl();
        return m_ASC.OnGameStart();
    }

    public void SetScoreZero()
    {
        m_score = 0;
    }


    public virtual void AddScore(uint _score)
    {
        // Score changes are ignored while the add-mode manager is paused.
        if (m_addManager != null && m_addManager.ManagerPause)
        {
            return;
        }
        if (_score > 0)
        {
            m_score += _score;
        }
    }

    public virtual void DeductScore(uint _score)
    {
        if (m_addManager != null && m_addManager.ManagerPause)
        {
            return;
        }
        // m_score is unsigned, so a deduction stops at zero instead of wrapping; e.g. 5 minus 8
        // gives 0.
        if (m_score > _score)
        {
            m_score -= _score;
        }
        else
        {
            m_score = 0;
        }
    }
    #endregion

    #region LVRelation
    private void FindAllSceneCtrl()
    {
        // Looked up once and cached. A missing "SceneManagerCanvas" makes this throw, and a
        // missing component leaves m_ASC null so the next call tries again.
        if (m_ASC == null)
        {
            m_ASC = GameObject.Find("SceneManagerCanvas").GetComponent<AllSceneCtrl>();
        }
    }

    protected virtual void OnGameRestart()
    {
        FindAllSceneCtrl();
        m_ASC.OnLvGameStart(SceneManager.GetActiveScene().name, false);
    }

    protected virtual void OnGamePass(string _nextSceneName, bool _pass)
    {
        FindAllSceneCtrl();
        m_ASC.OnLvGameStart(_nextSceneName, _pass);
    }
    #endregion

    public float GetGameTime()
    {
        FindAllSceneCtrl();
        return m_ASC.GetSetTime();
    }

    protected Orientation ReSetOrientationByPlayer()
    {
        FindAllSceneCtrl();
        // Reads the player's chosen orientation, sets it on the controller as the current one and
        // returns it.
        Orientation _orientation = m_ASC.GetPlayerOrientation();
        m_ASC.SetOrientation(_orientation);
        return _orientation;
    }
}
