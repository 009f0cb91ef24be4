/*
 * Nudges the brightness entry that Main.adjustWhich selects in the shared Main settings, 0.01 per
 * step, with no clamping.
 */
using UnityEngine;

public class AdjustBlendBrightness : MonoBehaviour
{

	Main main;
	Main.Settings settings;
	
	// Use this for initialization
	void Start()
	{
		main = GameObject.Find ("QuadFull").GetComponent<Main> ();
		settings = GameObject.Find ("QuadFull").GetComponent<Main> ().settingsInstance;
	}
	
	// Update is called once per frame
	void Update()
	{
		int which = main.adjustWhich;

		// A tap changes it once; holding Left Shift with the key repeats every frame.
		if (Input.GetKeyDown(KeyCode.Y) || (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.Y)))
		{
			settings.brightness [which] -= 0.01f;
		}
		if (Input.GetKeyDown(KeyCode.H) || (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.H)))
		{
			settings.brightness [which] += 0.01f;
		}
	}
}
