/*
 * Resamples the curve from this object's CalcCurve into settings.curvePtsR: clears it, then fills
 * the first offset entries with the curve point nearest in x to evenly spaced targets from 0 to
 * 255.
 */
using UnityEngine;

public class BlendCurveR : MonoBehaviour
{
	Main.Settings settings;
	
	// Use this for initialization
	void Start()
	{
		settings = GameObject.Find ("QuadFull").GetComponent<Main> ().settingsInstance;
	}

	// Update is called once per frame
	void Update()
	{
		Vector2[] points = gameObject.GetComponent<CalcCurve> ().curvePoints;
		
		for (int i = 0; i < settings.curvePtsR.Length; i++)
		{
			settings.curvePtsR[i] = Vector2.zero;
		}
		
		int sz = settings.offset;
		if (sz > 1)
		{
			for (int i = 0; i < sz; i++)
			{
				float v = (float)i/(sz-1)*255f;
				int which = -1;
				float nearestDiff = float.MaxValue;
				
				for (int j = 0; j < points.Length; j++)
				{
					// Strict less-than keeps the earliest of equally near points.
					if (Mathf.Abs(points[j].x-v) < nearestDiff)
					{
						nearestDiff = Mathf.Abs(points[j].x-v);
						which = j;
					}
				}
				settings.curvePtsR[i] = points[which];
			}
		}
	}
}
