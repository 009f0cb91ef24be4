/*
 * Every frame, outside the scenes named TwinProjector and TriProjector, hides the QuadMark child
 * under QuadLeft, QuadRight and QuadCenter.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HideQuadMark : MonoBehaviour {
	
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		Scene scene = SceneManager.GetActiveScene ();
		if (scene.name == "TwinProjector" || scene.name == "TriProjector")
		{
			return;
		}

		// GameObject.Find skips inactive objects, so a mark already hidden returns null and is
		// left alone.
		GameObject left = GameObject.Find ("QuadLeft/QuadMark");
		if (left != null)
		{
			left.SetActive (false);
		}
		GameObject right = GameObject.Find ("QuadRight/QuadMark");
		if (right != null)
		{
			right.SetActive (false);
		}
		GameObject centre = GameObject.Find ("QuadCenter/QuadMark");
		if (centre != null)
		{
			centre.SetActive (false);
		}
	}
}
