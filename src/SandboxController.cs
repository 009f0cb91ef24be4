/*
 * Replaces the Sandbox component on OutputView whenever the selected sensor device changes.
 */
using UnityEngine;

public class SandboxController : MonoBehaviour {

	private UIMain mainSettings;
	private int lastSensorDevice = -1;

	// Use this for initialization
	void Start () {
		this.mainSettings = GameObject.Find("MainCanvas").GetComponent<UIMain>();
	}
	
	// Update is called once per frame
	void Update () {
	    // Starting at -1 makes the first frame create a Sandbox; DestroyImmediate removes the old
	    // one before the fresh one runs Start.
	    if(this.lastSensorDevice != this.mainSettings.GetSensorDevice()) {
	        this.lastSensorDevice = this.mainSettings.GetSensorDevice();
	        Sandbox sandbox = GameObject.Find("OutputView").GetComponent<Sandbox>();
	        if(sandbox != null) {
	            sandbox.CleanUp ();
                DestroyImmediate(sandbox);
	        }
	        GameObject.Find("OutputView").AddComponent<Sandbox>();
	    }
	}
}
