using UnityEngine;

public class AdjustWhich : MonoBehaviour
{
	
	Main main;

	// Use this for initialization
	void Start()
	{
		main = GameObject.Find ("QuadFull").GetComponent<Main> ();
	}

	// Update is called once per frame
	void Update()
	{
		if (Input.GetKeyDown (KeyCode.Alpha1))
		{
			main.adjustWhich = 0;
		}
		if (Input.GetKeyDown (KeyCode.Alpha2))
		{
			main.adjustWhich = 1;
		}
		// The third projector can be chosen only when Main reports more than two.
		if (main.cnt > 2 && Input.GetKeyDown (KeyCode.Alpha3))
		{
			main.adjustWhich = 2;
		}
	}
}
