/*
 * Splits one full-width render texture into cnt vertical slices, one per projector, and lets
 * per-projector settings shift, rotate and scale each slice. Awake loads a Settings object from a
 * JSON file chosen by the projector count. Start builds one render texture per slice and aims a
 * blend camera at that slice so its quad shows it. Update reapplies the settings to the blend
 * cameras, warp cameras and quads every frame, so any change to settingsInstance shows on the next
 * frame. The settings are written back when the application quits or when the TwinProjector or
 * TriProjector scene unloads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;

public class Main : MonoBehaviour
{
  /// <summary>
  /// Pixel size of rtFull, copied in Start; the object named QuadFull is scaled to these values.
  /// </summary>
  private int gameWidth;
  private int gameHeight;

  /// <summary>
  /// Size of one slice: the full width divided by cnt and truncated, and the full height.
  /// </summary>
  private int splitWidth;
	private int splitHeight;
	public RenderTexture rtFull;

  // number of projectors
  public int cnt;

	/// <summary>
	/// blendCam, quad and warpCam must each hold at least cnt entries, since Start and Update index
	/// them from 0 to cnt-1.
	/// </summary>
	public GameObject[] blendCam; // instances of prefab "BlendCamera"
  /// <summary>
  /// Base positions from Start; Update adds the offset to these rather than to the current
  /// position, so the shift does not build up frame after frame.
  /// </summary>
  private Vector3[] blendCamOriginPos;

  public GameObject[] quad; // instances of prefab "Quad"
	/// <summary>
	/// One slice-sized ARGB32 texture per projector, filled by its blend camera and shown on its
	/// quad.
	/// </summary>
	private RenderTexture[] rt;

  public GameObject[] warpCam; // instances of prefab "WarpCamera"
  /// <summary>
  /// Start positions of the warp cameras, the base for the per-frame x/y shift.
  /// </summary>
  private Vector3[] warpCameraOriginPos;

  // All control parameters are applied to only this projector that is
  // set by the UI pulldown menu "Adjust"; 
  public int adjustWhich;
  /// <summary>
  /// When true each warp camera clears to bkgrdColors[i] instead of black, so bkgrdColors needs cnt
  /// entries while this is set.
  /// </summary>
  public bool showColor;
  public Color[] bkgrdColors;

  // Projector parameter structure
  // used to store configuration parameters to file
  public class Settings
  {
    /// <summary>
    /// Horizontal shift of the outer blend cameras; Update shows how it is split between two or
    /// three projectors.
    /// </summary>
    public int offset;
    // R,G,B color curves
    public Vector2[] adjustPtsR;
    public Vector2[] curvePtsR;
    public Vector2[] adjustPtsG;
    public Vector2[] curvePtsG;
    public Vector2[] adjustPtsB;
    public Vector2[] curvePtsB;
    public Vector2[] brightnessAdjustPts;
    public Vector2[] brightnessCurvePts;
    public Vector2[] brightnessFactorAdjustPts;
    public Vector2[] brightnessFactorCurvePts;
    /// <summary>
    /// Per-projector arrays sized to cnt: warp camera shift in x and y, rotation in degrees about
    /// z, quad scale factor, and brightness.
    /// </summary>
    public int[] x;
    public int[] y;
    public float[] angle;
    public float[] scale;
    public float[] brightness;
    public Settings()
    {
      // Lookup tables for assigning intensities
      adjustPtsR = new Vector2[18];
      // Eighteen points in six groups of three; the middle point of each group lies at 0, 51, 102,
      // 153, 204 and 255 on both axes, framed by the same outer values in every group. The G and B
      // tables below are set up identically.
      adjustPtsR[0].x=-1;adjustPtsR[0].y=-1;
      adjustPtsR[1].x=0;adjustPtsR[1].y=0;
      adjustPtsR[2].x=1;adjustPtsR[2].y=1;
      adjustPtsR[3].x=-1;adjustPtsR[3].y=-1;
      adjustPtsR[4].x=51;adjustPtsR[4].y=51;
      adjustPtsR[5].x=1;adjustPtsR[5].y=1;
      adjustPtsR[6].x=-1;adjustPtsR[6].y=-1;
      adjustPtsR[7].x=102;adjustPtsR[7].y=102;
      adjustPtsR[8].x=1;adjustPtsR[8].y=1;
      adjustPtsR[9].x=-1;adjustPtsR[9].y=-1;
      adjustPtsR[10].x=153;adjustPtsR[10].y=153;
      adjustPtsR[11].x=1;adjustPtsR[11].y=1;
      adjustPtsR[12].x=-1;adjustPtsR[12].y=-1;
      adjustPtsR[13].x=204;adjustPtsR[13].y=204;
      adjustPtsR[14].x=1;adjustPtsR[14].y=1;
      adjustPtsR[15].x=-1;adjustPtsR[15].y=-1;
      adjustPtsR[16].x=255;adjustPtsR[16].y=255;
      adjustPtsR[17].x=1;adjustPtsR[17].y=1;

      // Each curve array has 256 slots and is left zeroed by the constructor.
      curvePtsR = new Vector2[256];

      adjustPtsG = new Vector2[18];
      adjustPtsG[0].x=-1;adjustPtsG[0].y=-1;
      adjustPtsG[1].x=0;adjustPtsG[1].y=0;
      adjustPtsG[2].x=1;adjustPtsG[2].y=1;
      adjustPtsG[3].x=-1;adjustPtsG[3].y=-1;
      adjustPtsG[4].x=51;adjustPtsG[4].y=51;
      adjustPtsG[5].x=1;adjustPtsG[5].y=1;
      adjustPtsG[6].x=-1;adjustPtsG[6].y=-1;
      adjustPtsG[7].x=102;adjustPtsG[7].y=102;
      adjustPtsG[8].x=1;adjustPtsG[8].y=1;
      adjustPtsG[9].x=-1;adjustPtsG[9].y=-1;
      adjustPtsG[10].x=153;adjustPtsG[10].y=153;
      adjustPtsG[11].x=1;adjustPtsG[11].y=1;
      adjustPtsG[12].x=-1;adjustPtsG[12].y=-1;
      adjustPtsG[13].x=204;adjustPtsG[13].y=204;
      adjustPtsG[14].x=1;adjustPtsG[14].y=1;
      adjustPtsG[15].x=-1;adjustPtsG[15].y=-1;
      adjustPtsG[16].x=255;adjustPtsG[16].y=255;
      adjustPtsG[17].x=1;adjustPtsG[17].y=1;

      curvePtsG = new Vector2[256];

      adjustPtsB = new Vector2[18];
      adjustPtsB[0].x=-1;adjustPtsB[0].y=-1;
      adjustPtsB[1].x=0;adjustPtsB[1].y=0;
      adjustPtsB[2].x=1;adjustPtsB[2].y=1;
      adjustPtsB[3].x=-1;adjustPtsB[3].y=-1;
      adjustPtsB[4].x=51;adjustPtsB[4].y=51;
      adjustPtsB[5].x=1;adjustPtsB[5].y=1;
      adjustPtsB[6].x=-1;adjustPtsB[6].y=-1;
      adjustPtsB[7].x=102;adjustPtsB[7].y=102;
      adjustPtsB[8].x=1;adjustPtsB[8].y=1;
      adjustPtsB[9].x=-1;adjustPtsB[9].y=-1;
      adjustPtsB[10].x=153;adjustPtsB[10].y=153;
      adjustPtsB[11].x=1;adjustPtsB[11].y=1;
      adjustPtsB[12].x=-1;adjustPtsB[12].y=-1;
      adjustPtsB[13].x=204;adjustPtsB[13].y=204;
      adjustPtsB[14].x=1;adjustPtsB[14].y=1;
      adjustPtsB[15].x=-1;adjustPtsB[15].y=-1;
      adjustPtsB[16].x=255;adjustPtsB[16].y=255;
      adjustPtsB[17].x=1;adjustPtsB[17].y=1;

      curvePtsB = new Vector2[256];

      brightnessAdjustPts = new Vector2[18];
      // Same six x positions as the colour tables, but each middle point has y set to 127 instead
      // of matching x.
      brightnessAdjustPts[0].x=-1.0f;   brightnessAdjustPts[0].y=0.0f;
      brightnessAdjustPts[1].x=0.0f;    brightnessAdjustPts[1].y=127.0f;
      brightnessAdjustPts[2].x=1.0f;    brightnessAdjustPts[2].y=0.0f;
      brightnessAdjustPts[3].x=-1.0f;   brightnessAdjustPts[3].y=0.0f;
      brightnessAdjustPts[4].x=51.0f;   brightnessAdjustPts[4].y=127.0f;
      brightnessAdjustPts[5].x=1.0f;    brightnessAdjustPts[5].y=0.0f;
      brightnessAdjustPts[6].x=-1.0f;   brightnessAdjustPts[6].y=0.0f;
      brightnessAdjustPts[7].x=102.0f;  brightnessAdjustPts[7].y=127.0f;
      brightnessAdjustPts[8].x=1.0f;    brightnessAdjustPts[8].y=0.0f;
      brightnessAdjustPts[9].x=-1.0f;   brightnessAdjustPts[9].y=0.0f;
      brightnessAdjustPts[10].x=153.0f; brightnessAdjustPts[10].y=127.0f;
      brightnessAdjustPts[11].x=1.0f;   brightnessAdjustPts[11].y=0.0f;
      brightnessAdjustPts[12].x=-1.0f;  brightnessAdjustPts[12].y=0.0f;
      brightnessAdjustPts[13].x=204.0f; brightnessAdjustPts[13].y=127.0f;
      brightnessAdjustPts[14].x=1.0f;   brightnessAdjustPts[14].y=0.0f;
      brightnessAdjustPts[15].x=-1.0f;  brightnessAdjustPts[15].y=0.0f;
      brightnessAdjustPts[16].x=255.0f; brightnessAdjustPts[16].y=127.0f;
      brightnessAdjustPts[17].x=1.0f;   brightnessAdjustPts[17].y=0.0f;

      brightnessCurvePts = new Vector2[256];

      brightnessFactorAdjustPts = new Vector2[18];
      brightnessFactorAdjustPts[0].x=-1.0f;   brightnessFactorAdjustPts[0].y=0.0f;
      brightnessFactorAdjustPts[1].x=0.0f;    brightnessFactorAdjustPts[1].y=127.0f;
      brightnessFactorAdjustPts[2].x=1.0f;    brightnessFactorAdjustPts[2].y=0.0f;
      brightnessFactorAdjustPts[3].x=-1.0f;   brightnessFactorAdjustPts[3].y=0.0f;
      brightnessFactorAdjustPts[4].x=51.0f;   brightnessFactorAdjustPts[4].y=127.0f;
      brightnessFactorAdjustPts[5].x=1.0f;    brightnessFactorAdjustPts[5].y=0.0f;
      brightnessFactorAdjustPts[6].x=-1.0f;   brightnessFactorAdjustPts[6].y=0.0f;
      brightnessFactorAdjustPts[7].x=102.0f;  brightnessFactorAdjustPts[7].y=127.0f;
      brightnessFactorAdjustPts[8].x=1.0f;    brightnessFactorAdjustPts[8].y=0.0f;
      brightnessFactorAdjustPts[9].x=-1.0f;   brightnessFactorAdjustPts[9].y=0.0f;
      brightnessFactorAdjustPts[10].x=153.0f; brightnessFactorAdjustPts[10].y=127.0f;
      brightnessFactorAdjustPts[11].x=1.0f;   brightnessFactorAdjustPts[11].y=0.0f;
      brightnessFactorAdjustPts[12].x=-1.0f;  brightnessFactorAdjustPts[12].y=0.0f;
      brightnessFactorAdjustPts[13].x=204.0f; brightnessFactorAdjustPts[13].y=127.0f;
      brightnessFactorAdjustPts[14].x=1.0f;   brightnessFactorAdjustPts[14].y=0.0f;
      brightnessFactorAdjustPts[15].x=-1.0f;  brightnessFactorAdjustPts[15].y=0.0f;
      brightnessFactorAdjustPts[16].x=255.0f; brightnessFactorAdjustPts[16].y=127.0f;
      brightnessFactorAdjustPts[17].x=1.0f;   brightnessFactorAdjustPts[17].y=0.0f;

      brightnessFactorCurvePts = new Vector2[256];

      // Requires an active object named QuadFull carrying a Main component, whose cnt sets the
      // length of the per-projector arrays.
      int cnt = GameObject.Find("QuadFull").GetComponent<Main>().cnt;
      x = new int[cnt];
      y = new int[cnt];
      angle = new float[cnt];
      scale = new float[cnt];
      brightness = new float[cnt];
      for(int i=0;i<cnt;i++)
      {
        x[i]=0;
        y[i]=0;
        angle[i]=0.0f;
        // Defaults: no shift or rotation, quads at 90% of slice size, brightness factor 1.
        scale[i]=0.90f;
        brightness[i]=1.0f;
      }
    }
  }

  public Settings settingsInstance;

  void Awake()
  {
    // OnApplicationQuit called when unloading Scene TwinProjector
    // or Scene TriProjector, so project parameters will be saved
    SceneManager.sceneUnloaded += OnSceneUnloaded;
    Debug.Log("project:"+cnt);

    // Done in Awake so the settings exist before the first Update; cnt must already be set in the
    // inspector because it picks the file.
    settingsInstance = ReadSettings(cnt);
  }

  void Start()
  {
    gameWidth =  rtFull.width;
    gameHeight = rtFull.height;
    //Set the size of the full quad
    GameObject.Find("QuadFull").transform.localScale = new Vector2(gameWidth,gameHeight);

    // Truncating division: a 1920-pixel width with cnt 3 gives 640-pixel slices.
    splitWidth = (int)(gameWidth/(float)cnt);
    splitHeight = gameHeight;
    rt = new RenderTexture[cnt];
    blendCamOriginPos = new Vector3[cnt];
    warpCameraOriginPos = new Vector3[cnt];

    for(int i=0;i<cnt;i++)
    {
      //Create separate render textures
      rt[i] = new RenderTexture(splitWidth, splitHeight, 0, RenderTextureFormat.ARGB32);

      //Connect to BlendCamera
      blendCam[i].GetComponent<Camera>().targetTexture=rt[i];
      // Half the slice height as orthographic size makes the camera see splitHeight units
      // vertically and, with the slice-shaped target, splitWidth units horizontally, so each
      // camera covers exactly one slice.
      blendCam[i].GetComponent<Camera>().orthographicSize = splitHeight / 2f;
      blendCamOriginPos[i] = blendCam[i].transform.position;

      // Set the position of BlendCamera for trimming
      blendCamOriginPos[i].x = (int)(splitWidth*i+splitWidth/2f - gameWidth/2f);
      // The x set just above centres camera i on its slice: with gameWidth 1920 and cnt 3,
      // splitWidth 640 gives x = -640, 0 and 640 for i = 0, 1, 2.
      blendCam[i].transform.position = blendCamOriginPos[i];

      //Set the created render texture as the quad texture
      quad[i].GetComponent<Renderer>().material.mainTexture = rt[i];

      //Set the size of WarpCamera
      warpCam[i].GetComponent<Camera>().orthographicSize = splitHeight / 2f;
      // Captured before any shift, so Update offsets from the warp camera's position in the scene.
      warpCameraOriginPos[i] = warpCam[i].transform.position;
  }
}

void Update()
  {
    for(int i=0;i<cnt;i++)
    {
      // The clear colour is set every frame so toggling showColor takes effect at once.
      if(showColor == true)
      {
        warpCam[i].GetComponent<Camera>().backgroundColor = bkgrdColors[i];
      }
      else
      {
        warpCam[i].GetComponent<Camera>().backgroundColor = Color.black;
      }
      // Only counts of 2 and 3 move the blend cameras; with any other cnt they stay at their Start
      // positions.
      if(cnt==2)
      {
        // The left camera moves by +offset/2 and the right by -offset/2; offset is an int, so the
        // halving truncates, e.g. offset 5 moves each by 2.
        blendCam[i].transform.position = blendCamOriginPos[i] +
          new Vector3((i==0?1:-1)*settingsInstance.offset/2, 0.0f,0.0f);
      }
      else if(cnt==3)
      {
        switch(i)
        {
        case 0:
          // With three projectors the outer cameras move by the full offset toward each other and
          // the centre camera stays put.
          blendCam[i].transform.position = blendCamOriginPos[i] +
            new Vector3(settingsInstance.offset,0.0f,0.0f);
          break;
        case 1:
          break;
        case 2:
          blendCam[i].transform.position = blendCamOriginPos[i] +
            new Vector3(-settingsInstance.offset,0.0f,0.0f);
          break;
        }
      }

      // The warp camera is shifted from its start position by x[i] and y[i] in world units.
      warpCam[i].transform.position = warpCameraOriginPos[i] +
        new Vector3(settingsInstance.x[i], settingsInstance.y[i], 0.0f);

      // AngleAxis takes degrees, so angle[i] is a rotation in degrees about the view axis; it
      // replaces the previous rotation rather than adding to it.
      warpCam[i].transform.rotation = Quaternion.AngleAxis(settingsInstance.angle[i],
        new Vector3(0, 0, 1));
      // Quad width and height are the slice size times scale[i]; z keeps the quad's own depth
      // scale.
      quad[i].transform.localScale = new Vector3(splitWidth * settingsInstance.scale[i],
        splitHeight * settingsInstance.scale[i],quad[i].transform.localScale.z);
    }
  }

  //Called when the build finishes playing, including when it is switched to Edit mode.
  void OnApplicationQuit()
  {
    // Save settings to a config file for this configuration
    WriteSettings(settingsInstance, cnt);
    // Unsubscribing here means that once a scene unload has triggered a save, later unloads no
    // longer reach this handler.
    SceneManager.sceneUnloaded -= OnSceneUnloaded;
  }

  /// <summary>
  /// Saves only when a twin or tri projector scene unloads; other scene unloads are ignored.
  /// </summary>
  void OnSceneUnloaded(Scene scene)
  {
    // When leaving twin/tri scene
    // the settings will be saved to a config file
    if( (scene.name == "TwinProjector") || (scene.name == "TriProjector") )
      OnApplicationQuit();
  }

  static void WriteSettings(Settings settings,int projectCount)
  {
    // JsonUtility writes the public fields as pretty-printed JSON.
    string projectorSettings = JsonUtility.ToJson(settings, true);

    Debug.Log(projectorSettings);

    // JSON files are saved in Application.persistentDataPath
    string path = Application.persistentDataPath + "/projectors" + projectCount + ".json";
    Debug.Log(path);

    // Passing false for append overwrites any earlier file for this count.
    StreamWriter tw = new StreamWriter(path,false);
    tw.WriteLine(projectorSettings);
    tw.Close();
  }

  /// <summary>
  /// Uses the same count-based path as WriteSettings, so each projector count keeps its own file;
  /// returns the deserialised settings if that file exists, otherwise a new Settings with defaults.
  /// </summary>
  static Settings ReadSettings(int projectCount)
  {
    //read settings!
    string path = Application.persistentDataPath + "/projectors" + projectCount + ".json";
    Debug.Log(path);

    Settings settings;
    if (File.Exists(path))
    {
      // read file contents into string
      StreamReader reader = new StreamReader(path);
      string loadedData = reader.ReadToEnd();
      reader.Close();

      Debug.Log(loadedData);
      settings = JsonUtility.FromJson<Settings>(loadedData);
    }
    else
    {
      // if the file doesn't exist, use initial values
      settings = new Settings();
    }
    return settings;
  }

} // end class Main
