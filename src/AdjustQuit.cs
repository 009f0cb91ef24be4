using UnityEngine;


public class AdjustQuit : MonoBehaviour {
	
	// Update is called once per frame
	void Update () {

		if (Input.GetKeyDown (KeyCode.Escape))
		{
			// Escape hands control back to the scene manager canvas to finish the settings.
			GameObject.Find ("SceneManagerCanvas").GetComponent<AllSceneCtrl> ().OnSettingComplete ();
		}
	}
}
