/*
 * Keeps a settings overlay for mode and sensor choice. Start loads the settings from app.json in
 * the persistent data path and binds two dropdowns to them. Update shows the overlay for ten
 * seconds after a click while it is hidden, and otherwise hides it and turns smoothing on. Each
 * frame it then pins the mode to 2 and the sensor to 1. The settings are saved on application quit
 * or when MainScene unloads.
 */
using System.Xml.Serialization;
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class UIMain : MonoBehaviour
{
	private GameObject objDropDownMode;
	private GameObject objDropDownSensor;
	private GameObject objPanelKinect;
	private GameObject objPanelPS3Eye;

	/// <summary>
	/// Holds the only persisted state: it is read in Start, changed by the dropdown handlers and
	/// Update, and written on quit. The getters need Start to have run, since the field is null
	/// before that.
	/// </summary>
	private Settings settingsInstance;

	/// <summary>
	/// Seconds the overlay stays visible. It starts at zero, so the overlay stays hidden until the
	/// first click.
	/// </summary>
	private float uiTimeout = 0.0F;
	/// <summary>
	/// Set to true whenever the overlay is hidden.
	/// </summary>
	private bool smoothing = false;

	private float mousexThreshold = 0.2F;
	private float mouseyThreshold = 0.2F;
	private float scaleFactor = 2.0F;

	/// <summary>
	/// Sensor 0 is the Kinect V2 depth sensor (sensor 1 is the PS3Eye).
	/// </summary>
	public enum SENSOR_DEVICES {
		KINECTV2 = 0
	}

	/// <summary>
	/// Map mode 2 is the only mode with a module (see Sandbox).
	/// </summary>
	public enum MAP_MODE {
		REALSAND = 2
	}

	[System.Serializable]
	public class Settings {
		public int mapMode;
		public int sensor;
	}

	public int GetMapMode() {
		return settingsInstance.mapMode;
	}

	public int GetSensorDevice() {
		return settingsInstance.sensor;
	}

	public bool GetSmoothing() {
		return smoothing;
	}

	public float GetScaleFactor() {
		return scaleFactor;
	}

	public GameObject GetPanelKinect() {
		return objPanelKinect;
	}

	public GameObject GetPanelPS3Eye() {
		return objPanelPS3Eye;
	}

	/// <summary>
	/// Zeroing the countdown makes the next Update take the hide branch.
	/// </summary>
	public void TimeoutUI() {
		uiTimeout = 0f;
	}

	void Start()
	{
        SceneManager.sceneUnloaded += OnSceneUnloaded;

		settingsInstance = ReadSettings();

		//get references to UI handles
		objPanelKinect = GameObject.Find("PanelKinect");
		objPanelPS3Eye = GameObject.Find("PanelPS3Eye");
		objDropDownMode = GameObject.Find("DropdownMode");
		// Listeners are removed before the value is set so that the setter does not fire the
		// handler and echo the value back. They are added again afterwards.
		objDropDownMode.GetComponent<Dropdown>().onValueChanged.RemoveAllListeners();
		objDropDownMode.GetComponent<Dropdown>().value = settingsInstance.mapMode;
		objDropDownMode.GetComponent<Dropdown>().onValueChanged.AddListener(delegate {
			OnDropdownMode();
		});
		objDropDownSensor = GameObject.Find("DropdownSensor");
		objDropDownSensor.GetComponent<Dropdown>().onValueChanged.RemoveAllListeners();
		objDropDownSensor.GetComponent<Dropdown>().value = settingsInstance.sensor;
		objDropDownSensor.GetComponent<Dropdown>().onValueChanged.AddListener(delegate {
			OnDropdownSensor();
		});
	}

	void Update ()
	{
		// A large cap keeps deltaTime unclamped, so long frames still count fully against the
		// countdown and show in the FPS text.
		Time.maximumDeltaTime = 65536f;
		GameObject.Find("ButtonFPS").GetComponentInChildren<Text>().text = Time.deltaTime.ToString();

		float mousex = Input.GetAxis("Mouse X");
		float mousey = Input.GetAxis("Mouse Y");

		// toggle UI visibility	
		if(uiTimeout <= 0.0F && Input.GetMouseButtonUp(0) && gameObject.GetComponent<CanvasGroup>().alpha == 0.0F) {
			uiTimeout = 10f;
		}
		// The 10 s run down with the frame time; the overlay hides when they are used up.
		uiTimeout -= Time.deltaTime;

		// The overlay is also forced hidden while the Sandbox start delay is positive.
		if(uiTimeout <= 0.0F || GameObject.Find("OutputView").GetComponent<Sandbox>().GetStartDelay() > 0f) {
			smoothing = true;
			gameObject.GetComponent<CanvasGroup>().alpha = 0.0F;
			objDropDownMode.SetActive(false);
			objDropDownSensor.SetActive(false);
			objPanelKinect.SetActive(false);
			objPanelPS3Eye.SetActive(false);
		}
		else {
			smoothing = false;
			gameObject.GetComponent<CanvasGroup>().alpha = 1.0F;
			objDropDownMode.SetActive(true);
			objDropDownSensor.SetActive(true);
			// A sensor value other than 0 or 1 leaves both panels as they were.
			if(settingsInstance.sensor == (int)SENSOR_DEVICES.KINECTV2) {
				objPanelPS3Eye.SetActive(false);
				objPanelKinect.SetActive(true);
			} else if (settingsInstance.sensor == 1) {
				objPanelKinect.SetActive(false);
				objPanelPS3Eye.SetActive(true);
			}
		}

		// These writes run after the show branch, so the dropdowns end up hidden every frame.
		// Their listeners are removed here and never added back, so the handlers stop firing.
		settingsInstance.mapMode = (int)MAP_MODE.REALSAND;
		objDropDownMode.GetComponent<Dropdown>().onValueChanged.RemoveAllListeners();
		objDropDownMode.GetComponent<Dropdown>().value = settingsInstance.mapMode;

		objDropDownMode.SetActive(false);

		settingsInstance.sensor = 1;
		objDropDownSensor.GetComponent<Dropdown>().onValueChanged.RemoveAllListeners();
		objDropDownSensor.GetComponent<Dropdown>().value = settingsInstance.sensor;

		objDropDownSensor.SetActive(false);
	}

	public void OnDropdownMode() {
		settingsInstance.mapMode = objDropDownMode.GetComponent<Dropdown>().value;
	}

	public void OnDropdownSensor() {
		settingsInstance.sensor = objDropDownSensor.GetComponent<Dropdown>().value;
		// Destroying the popup list object that opens under the sensor dropdown closes it.
		GameObject foundObj = GameObject.Find("DropdownSensor/Dropdown List");
		if(foundObj != null)
			DestroyImmediate(foundObj);
	}

	void OnApplicationQuit() {
		WriteSettings(settingsInstance);
		SceneManager.sceneUnloaded -= OnSceneUnloaded;
	}

	/// <summary>
	/// Leaving MainScene saves the settings just as quitting does.
	/// </summary>
	void OnSceneUnloaded(Scene scene) {
		if(scene.name == "MainScene") {
			OnApplicationQuit();
		}
	}

	private static void WriteSettings(Settings settings) {
		string jsonString = JsonUtility.ToJson(settings, true);
		Debug.Log(jsonString);

		string filePath = Application.persistentDataPath + "/app.json";
		Debug.Log(filePath);

		// Passing false overwrites app.json rather than appending to it.
		StreamWriter sw = new StreamWriter(filePath, false);
		sw.WriteLine(jsonString);
		sw.Close();
	}

	private static Settings ReadSettings() {

		string filePath = Application.persistentDataPath + "/app.json";
		Debug.Log(filePath);

		Settings readSettings;

		if(File.Exists(filePath)) {
			StreamReader sr = new StreamReader(filePath);
			string jsonString = sr.ReadToEnd();
			sr.Close();
			Debug.Log(jsonString);

			readSettings = (Settings)JsonUtility.FromJson(jsonString, typeof(Settings));
		}
		else {
			// With no file, both fields take the int default of 0.
			readSettings = new Settings();
		}

		return readSettings;
	}
}
