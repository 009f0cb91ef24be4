/*
 * Builds a sampled curve from scene objects: each Update reads every control point's local
 * position and its two handles, scaled by 51, then evaluates a cubic Hermite segment between each
 * consecutive pair at 513 evenly spaced t values into curvePoints, which the resampling and
 * drawing scripts read.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ControlPoint
{
	public Vector2 pt;
	public Vector2 l;
	public Vector2 r;
	
	public GameObject obj;
	public GameObject handl;
	public GameObject handr;
}

public class CalcCurve : MonoBehaviour
{
	public List<ControlPoint> controlPoints;
	public Vector2[] curvePoints;
	public float strength = 2.0f;
	int steps = 512;
	
	// Use this for initialization
	void Start()
	{
		// Sized once at Start with 513 samples per segment: 7 control points give 6 segments and
		// 3078 entries.
		curvePoints = new Vector2[(steps+1)*(controlPoints.Count-1)];
	}
	
	// Update is called once per frame
	void Update()
	{
		for (int i = 0; i < controlPoints.Count; i++)
		{
			controlPoints[i].pt = controlPoints[i].obj.transform.localPosition;
			controlPoints[i].l = controlPoints[i].handl.transform.localPosition*51f;
			controlPoints[i].r = controlPoints[i].handr.transform.localPosition*51f;
		}
		
		DrawGizmos ();
	}
	
	public void DrawGizmos()
	{
		if (controlPoints.Count >= 2)
		{
			for (int k = 0; k < controlPoints.Count; k++) 
			{
				if (k < controlPoints.Count - 1) 
				{
					for (int i=0; i<=steps; i++) 
					{
						float t = (float)i/steps;
						
						// Segment k runs from point k, leaving along its right handle, to point
						// k+1, arriving along its left handle; both handles are scaled by
						// strength.
						curvePoints[i+(steps+1)*k] = DrawCurveInSteps (controlPoints[k].pt, controlPoints[k].r, controlPoints[k+1].pt, controlPoints[k+1].l, t, strength);
					}
				}
			}
		}
	}
	
	//t0 = 0, t1 = 1
	Vector2 DrawCurveInSteps(Vector2 P0, Vector2 P0r, Vector2 P1, Vector2 P1l, float t, float r = 10f)
	{
		float tt = t*t;
		float ttt = tt*t;
		
		float x = (2.0f * ttt - 3.0f * tt + 1.0f) * P0.x + 
			(-2.0f * ttt + 3.0f * tt) * P1.x + 
				r * (ttt - 2.0f * tt + t) * P0r.x - 
					r * (ttt - tt) * P1l.x;
		
		float y = (2.0f * ttt - 3.0f * tt + 1.0f) * P0.y + 
			(-2.0f * ttt + 3.0f * tt) * P1.y + 
				r * (ttt - 2.0f * tt + t) * P0r.y - 
					r * (ttt - tt) * P1l.y;

		return new Vector2 (x, y);
	}
	
}
