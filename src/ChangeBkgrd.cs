using UnityEngine;

public class ChangeBkgrd : MonoBehaviour
{
	int idx;
	public Sprite[] sprites;

	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Return))
		{
			idx++;
			// Return cycles through the sprites and wraps back to the first after the last.
			if (idx >= sprites.Length)
			{
				idx = 0;
			}

			GameObject.Find ("Game Canvas/Image").GetComponent<UnityEngine.UI.Image>().sprite = sprites[idx];
		}
	}
}
