using UnityEngine;

public class EmptySceneInit : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// The Empty scene only hands control back: the persistent controller saves, is destroyed
		// and the manager scene starts afresh.
		GameObject.Find ("SceneManagerCanvas").GetComponent<AllSceneCtrl> ().OnEmptySceneInit ();
	}
}
