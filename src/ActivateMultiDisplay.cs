using UnityEngine;

public class ActivateMultiDisplay : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Display 0 is always active, so only the second and third displays are checked; the
		// length test skips any that are not connected.
		for(int i = 1; i < 3; i++)
		{
			if (Display.displays.Length > i && !Display.displays[i].active)
			{
				Display.displays[i].Activate();
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
