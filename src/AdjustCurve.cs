/*
 * Lets the user edit one curve's points with mouse drags and arrow keys and keeps them in the
 * shared Main settings. Each Update copies the stored points for thisCurve into the adjustPoints
 * objects, applies any drag or key nudge to the selected point, mirrors its paired handle, writes
 * every position back and recolors the points. The static adjustCurve is shared by all instances,
 * so arrow keys act only on the curve clicked last. Points at indices 1, 4, 7, 10, 13 and 16 get a
 * larger key step, and the end points 1 and 16 stay fixed on blend curves and move only vertically
 * on brightness curves.
 */
using UnityEngine;

public class AdjustCurve : MonoBehaviour
{
	Main.Settings settings;

	public enum CurveType
	{
		BlendCurveR = 0,
		BlendCurveG = 1,
		BlendCurveB = 2,
		BrightnessCurve = 3,
		BrightnessFactorCurve = 4,
	};
	
	/// <summary>
	/// Picks which settings point array this instance reads at the start of Update and writes back
	/// at the end; as a public field it is set per instance, for example in the Inspector.
	/// </summary>
	public CurveType thisCurve;
	
	/// <summary>
	/// Indexed with the same i as the settings point array for thisCurve, so it may hold no more
	/// entries than that array; index 1 and 16 and the object names L and R carry special meaning
	/// below.
	/// </summary>
	public GameObject[] adjustPoints;
	/// <summary>
	/// Static, so one value serves all instances: the curve whose point was clicked last owns the
	/// arrow-key nudges and the black highlight.
	/// </summary>
	public static CurveType adjustCurve;
	/// <summary>
	/// Starts at 0 and keeps its value after a drag ends, so arrow keys and the handle mirroring
	/// keep acting on the last clicked point.
	/// </summary>
	int adjustWhich;
	
	bool isDragging = false;
	Vector3 originPosition;
	Vector3 originScreenPoint;
	Vector3 posOffset;
	
	
	
	// Use this for initialization
	void Start()
	{
		settings = GameObject.Find ("QuadFull").GetComponent<Main> ().settingsInstance;
	}

	/// <summary>
	/// Compares each R point with the G and B point at the same index over adjustPtsR's length;
	/// while all three curves match, edits to the R curve are copied into G and B.
	/// </summary>
	bool IsSync()
	{
		for (int i = 0; i < settings.adjustPtsR.Length; i++)
		{
			if (!settings.adjustPtsR[i].Equals (settings.adjustPtsG[i]) || !settings.adjustPtsR[i].Equals (settings.adjustPtsB[i]))
			{
				return false;
			}
		}

		return true;
	}

	// Update is called once per frame
	void Update()
	{
        // Overwrites only local x and y, keeping each object's own z, so values changed in
        // settings by other code show in the scene before this frame's input is applied.
        for (int i = 0; i < adjustPoints.Length; i++)
		{
			if (thisCurve == CurveType.BlendCurveR)
			{
				adjustPoints[i].transform.localPosition = new Vector3(settings.adjustPtsR[i].x, settings.adjustPtsR[i].y, adjustPoints[i].transform.localPosition.z);
			}
            else if (thisCurve == CurveType.BlendCurveG)
			{
				adjustPoints[i].transform.localPosition = new Vector3(settings.adjustPtsG[i].x, settings.adjustPtsG[i].y, adjustPoints[i].transform.localPosition.z);
			}
			else if (thisCurve == CurveType.BlendCurveB)
			{
				adjustPoints[i].transform.localPosition = new Vector3(settings.adjustPtsB[i].x, settings.adjustPtsB[i].y, adjustPoints[i].transform.localPosition.z);
			}
			else if (thisCurve == CurveType.BrightnessCurve)
			{
				adjustPoints[i].transform.localPosition = new Vector3(settings.brightnessAdjustPts[i].x, settings.brightnessAdjustPts[i].y, adjustPoints[i].transform.localPosition.z);
			}
			else if (thisCurve == CurveType.BrightnessFactorCurve)
			{
				adjustPoints[i].transform.localPosition = new Vector3(settings.brightnessFactorAdjustPts[i].x, settings.brightnessFactorAdjustPts[i].y, adjustPoints[i].transform.localPosition.z);
			}
		}
		
		if (Input.GetMouseButtonDown (0))
		{
			RaycastHit hit;
			Ray ray = GameObject.Find ("WarpCameraLeft").GetComponent<Camera>().ScreenPointToRay (Input.mousePosition);
			// The ray comes from WarpCameraLeft while the drag below uses Camera.main; a hit on
			// any of this instance's points selects it and claims adjustCurve for this curve.
			if (Physics.Raycast (ray, out hit, 10000)) 
			{
				for(int i = 0; i < adjustPoints.Length; i++)
				{
					if (hit.collider != null)
					{
						if (hit.collider.gameObject == adjustPoints[i])
						{
							isDragging = true;
							adjustCurve = thisCurve;
							adjustWhich = i;
							
							originPosition = adjustPoints[adjustWhich].transform.position;
							originScreenPoint = Camera.main.WorldToScreenPoint (originPosition);
							// The point's world position minus the cursor's world position at the
							// point's screen depth, added back during the drag so the point keeps
							// its grab offset instead of jumping to the cursor.
							posOffset = originPosition - Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, originScreenPoint.z));
						}
					}
				}
			}
		}
		
		if (Input.GetMouseButton (0) && isDragging)
		{
			Vector3 curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, originScreenPoint.z);
			Vector3 move = Camera.main.ScreenToWorldPoint (curScreenPoint) + posOffset;
			
			// Both branches keep z from the grab; the empty blend branch leaves points 1 and 16
			// where they are.
			if (adjustWhich == 1 || adjustWhich == 16)
			{
				if (thisCurve == CurveType.BlendCurveR || thisCurve == CurveType.BlendCurveG || thisCurve == CurveType.BlendCurveB)
				{
					
				}
				else if (thisCurve == CurveType.BrightnessCurve || thisCurve == CurveType.BrightnessFactorCurve)
				{
					adjustPoints[adjustWhich].transform.position = new Vector3(originPosition.x, move.y, originPosition.z);
				}
			}
			else
			{
				adjustPoints[adjustWhich].transform.position = new Vector3(move.x, move.y, originPosition.z);
			}
		}
		
		if (Input.GetMouseButtonUp (0) && isDragging)
		{
			isDragging = false;
		}
		
		// Main points move 0.1 per key step and the others 0.01, in local units.
		float stp = 0.01f;
		if (adjustWhich == 1 || adjustWhich == 4 || adjustWhich == 7 ||  adjustWhich == 10 ||  adjustWhich == 13 ||  adjustWhich == 16)
		{
			stp = 0.1f;
		}
			
		if (adjustCurve == thisCurve) {
		
			if(adjustWhich == 1 || adjustWhich == 16)
			{
				if (thisCurve == CurveType.BlendCurveR || thisCurve == CurveType.BlendCurveG || thisCurve == CurveType.BlendCurveB)
				{
				
				}
				else if (thisCurve == CurveType.BrightnessCurve || thisCurve == CurveType.BrightnessFactorCurve)
				{
					// A tap moves once; holding Left Shift with the key repeats every frame.
					if(Input.GetKeyDown(KeyCode.UpArrow) || (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.UpArrow)))
					{
						Vector3 c = adjustPoints[adjustWhich].transform.localPosition;
						c.y+=stp;
						adjustPoints[adjustWhich].transform.localPosition = c;
					}
					if(Input.GetKeyDown(KeyCode.DownArrow) || (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.DownArrow)))
					{
						Vector3 c = adjustPoints[adjustWhich].transform.localPosition;
						c.y-=stp;
						adjustPoints[adjustWhich].transform.localPosition = c;
					}
				}
			}
		    else
			{
				if(Input.GetKeyDown(KeyCode.UpArrow) || (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.UpArrow)))
				{
					Vector3 c = adjustPoints[adjustWhich].transform.localPosition;
					c.y+=stp;
					adjustPoints[adjustWhich].transform.localPosition = c;
				}
				if(Input.GetKeyDown(KeyCode.DownArrow) || (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.DownArrow)))
				{
					Vector3 c = adjustPoints[adjustWhich].transform.localPosition;
					c.y-=stp;
					adjustPoints[adjustWhich].transform.localPosition = c;
				}
				if(Input.GetKeyDown(KeyCode.LeftArrow) || (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.LeftArrow)))
				{
					Vector3 c = adjustPoints[adjustWhich].transform.localPosition;
					c.x-=stp;
					adjustPoints[adjustWhich].transform.localPosition = c;
				}
				if(Input.GetKeyDown(KeyCode.RightArrow) || (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.RightArrow)))
				{
					Vector3 c = adjustPoints[adjustWhich].transform.localPosition;
					c.x+=stp;
					adjustPoints[adjustWhich].transform.localPosition = c;
				}
			}
		}
		
		// L and R handles sit two slots apart; moving one puts the other at its reflection through
		// their parent's position, so with parent x 2 and L at x 1.5, R goes to x 2.5.
		if (adjustPoints[adjustWhich].name == "L")
		{
			adjustPoints[adjustWhich+2].transform.position = new Vector3(2.0f*adjustPoints[adjustWhich].transform.parent.position.x-adjustPoints[adjustWhich].transform.position.x,
			                                                             2.0f*adjustPoints[adjustWhich].transform.parent.position.y-adjustPoints[adjustWhich].transform.position.y,
			                                                             originPosition.z);
		}
		else if (adjustPoints[adjustWhich].name =="R")
		{
			adjustPoints[adjustWhich-2].transform.position = new Vector3(2.0f*adjustPoints[adjustWhich].transform.parent.position.x-adjustPoints[adjustWhich].transform.position.x,
			                                                             2.0f*adjustPoints[adjustWhich].transform.parent.position.y-adjustPoints[adjustWhich].transform.position.y,
			                                                             originPosition.z);
		}

		// Checked before the write-back, so whether R edits spread is decided by last frame's
		// values; pressing P copies R into G and B once even when they differ.
		bool inSync = IsSync ();

		if (thisCurve == CurveType.BlendCurveR)
		{
			for(int i = 0; i < adjustPoints.Length; i++)
			{
		        settings.adjustPtsR[i] = adjustPoints[i].transform.localPosition;
				if (inSync || Input.GetKeyDown (KeyCode.P))
				{
					settings.adjustPtsG[i] = adjustPoints[i].transform.localPosition;
					settings.adjustPtsB[i] = adjustPoints[i].transform.localPosition;
				}
			}
		}
		else if (thisCurve == CurveType.BlendCurveG)
		{
			for(int i = 0; i < adjustPoints.Length; i++)
			{
				settings.adjustPtsG[i] = adjustPoints[i].transform.localPosition;
			}
		}
		else if (thisCurve == CurveType.BlendCurveB)
		{
			for(int i = 0; i < adjustPoints.Length; i++)
			{
				settings.adjustPtsB[i] = adjustPoints[i].transform.localPosition;
			}
		}
		else if (thisCurve == CurveType.BrightnessCurve)
		{
			for(int i = 0; i < adjustPoints.Length; i++)
			{
				settings.brightnessAdjustPts[i] = adjustPoints[i].transform.localPosition;
			}
		}
		else if (thisCurve == CurveType.BrightnessFactorCurve)
		{
			for(int i = 0; i < adjustPoints.Length; i++)
			{
				settings.brightnessFactorAdjustPts[i] = adjustPoints[i].transform.localPosition;
			}
		}

		// Colors are rebuilt every frame: blue by default, yellow for indices 1, 4, 7, 10, 13 and
		// 16, and black for the selected point when this curve owns adjustCurve.
		for (int i = 0; i < adjustPoints.Length; i++)
		{
			adjustPoints [i].GetComponent<Renderer> ().material.color = Color.blue;
			if (thisCurve == CurveType.BlendCurveR || thisCurve == CurveType.BlendCurveG || thisCurve == CurveType.BlendCurveB)
			{
				if (i == 1 || i == 4 || i == 7 || i == 10 || i == 13 || i == 16)
				{
					adjustPoints [i].GetComponent<Renderer> ().material.color = Color.yellow;
				}
			} 
			else if (thisCurve == CurveType.BrightnessCurve || thisCurve == CurveType.BrightnessFactorCurve)
			{
				if (i == 1 || i == 4 || i == 7 || i == 10 || i == 13 || i == 16)
				{
					adjustPoints [i].GetComponent<Renderer> ().material.color = Color.yellow;
				}
			}

			if (adjustCurve == thisCurve)
			{
				adjustPoints [adjustWhich].GetComponent<Renderer> ().material.color = Color.black;
			}
		}
	}
}
