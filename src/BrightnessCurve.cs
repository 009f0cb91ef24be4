/*
 * Resamples this object's CalcCurve output into settings.brightnessCurvePts, setting each entry i
 * to the curve point whose x is nearest i itself, so the array's length sets the sampled x range;
 * ties keep the earliest point.
 */
using UnityEngine;

public class BrightnessCurve : MonoBehaviour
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
		
		for (int i = 0; i < settings.brightnessCurvePts.Length; i++)
		{
			settings.brightnessCurvePts[i] = Vector2.zero;
		}
		
		for (int i = 0; i < settings.brightnessCurvePts.Length; i++)
		{
			float v = i;
			int which = -1;
			float nearestDiff = float.MaxValue;
			
			for (int j = 0; j < points.Length; j++)
			{
				if (Mathf.Abs(points[j].x-v) < nearestDiff)
				{
					nearestDiff = Mathf.Abs(points[j].x-v);
					which = j;
				}
			}
			settings.brightnessCurvePts[i] = points[which];
		}
	}
}
