/*
 * Nudges the warp values of the projector that Main.adjustWhich selects in the shared settings: W
 * and S change y and A and D change x by one unit, T and G change angle by 0.01, and R and F
 * change scale by 0.0001.
 */
using UnityEngine;

public class AdjustWarpSettings : MonoBehaviour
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
		
		// Within each key pair only the first match in order acts; a tap changes the value once
		// and holding Left Shift with the key repeats every frame.
		if (Input.GetKeyDown(KeyCode.W) || (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.W)))
		{
			settings.y [which]--;
		}
		else if (Input.GetKeyDown(KeyCode.S) || (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.S)))
		{
			settings.y [which]++;
		}
		else if (Input.GetKeyDown(KeyCode.A) || (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.A)))
		{
			// No ranges are enforced, so values can drift without bound.
			settings.x [which]++;
		}
		else if (Input.GetKeyDown(KeyCode.D) || (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.D)))
		{
			settings.x [which]--;
		}
		
		if (Input.GetKeyDown(KeyCode.T) || (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.T)))
		{
			settings.angle [which] -= 0.01f;
		}
		else if (Input.GetKeyDown(KeyCode.G) || (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.G)))
		{
			settings.angle [which] += 0.01f;
		}
		
		if (Input.GetKeyDown(KeyCode.R) || (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.R)))
		{
			settings.scale [which] -= 0.0001f;
		}
		else if (Input.GetKeyDown(KeyCode.F) || (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.F)))
		{
			settings.scale [which] += 0.0001f;
		}
	}
}
