/*
 * Sets the shared settings offset by dragging horizontally, in pixels; a drag starts only when a
 * left-click ray through WarpCameraLeft hits QuadLeft.
 */
using UnityEngine;

public class AdjustBlendOffset : MonoBehaviour
{
	Main.Settings settings;

	bool isDragging;
	Vector3 dragOrigin;

	// Use this for initialization
	void Start()
	{
		settings = GameObject.Find ("QuadFull").GetComponent<Main> ().settingsInstance;
	}
	
	// Update is called once per frame
	void Update()
	{
		if (Input.GetMouseButtonDown (0))
		{
			RaycastHit hit;
			Ray ray = GameObject.Find ("WarpCameraLeft").GetComponent<Camera>().ScreenPointToRay (Input.mousePosition);
			if (Physics.Raycast (ray, out hit, 10000)) 
			{
				if (hit.collider != null)
				{
					if (hit.collider.gameObject == GameObject.Find ("QuadLeft"))
					{
						isDragging = true;

						dragOrigin = Input.mousePosition;
					}
				}
			}
		}
	
		if (Input.GetMouseButton (0) && isDragging)
		{
			Vector3 stop = Input.mousePosition;

			int offset = settings.offset;
			// Adds the x movement since last frame, rounds odd results up to even, then clamps to
			// 0..256: an offset of 10 plus a 5 pixel drag gives 15, then 16.
			offset += (int)(stop.x - dragOrigin.x);
			if (offset % 2 != 0)
			{
				offset++;
			}
			if (offset < 0)
			{
				offset = 0;
			}
			if (offset > 256)
			{
				offset = 256;
			}
			settings.offset = offset;

			// Moving the origin makes the next frame add only new movement.
			dragOrigin = stop;
		}
		
		if (Input.GetMouseButtonUp (0) && isDragging)
		{
			isDragging = false;
		}
		
	}
}
