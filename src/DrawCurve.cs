/*
 * Draws each frame a white outline through the child objects TL, TR, BR and BL, each child's
 * LineRenderer joining it to the next corner in that order and closing back at TL, and draws
 * CalcCurve's sampled curve with this object's own LineRenderer.
 */
using UnityEngine;

public class DrawCurve : MonoBehaviour
{
	GameObject tl;
	GameObject tr;
	GameObject bl;
	GameObject br;
	
	// Use this for initialization
	void Start()
	{
		tl = gameObject.transform.Find ("TL").gameObject;
		tr = gameObject.transform.Find ("TR").gameObject;
		br = gameObject.transform.Find ("BR").gameObject;
		bl = gameObject.transform.Find ("BL").gameObject;
	}

	// Update is called once per frame
	void Update()
	{
		LineRenderer lineRenderer;
		lineRenderer = tl.GetComponent<LineRenderer>();
		lineRenderer.material.color = Color.white;
		lineRenderer.SetPosition(0,tl.transform.position);
		lineRenderer.SetPosition(1,tr.transform.position);
		
		lineRenderer = tr.GetComponent<LineRenderer>();
		lineRenderer.material.color = Color.white;
		lineRenderer.SetPosition(0,tr.transform.position);
		lineRenderer.SetPosition(1,br.transform.position);
		
		lineRenderer = br.GetComponent<LineRenderer>();
		lineRenderer.material.color = Color.white;
		lineRenderer.SetPosition(0,br.transform.position);
		lineRenderer.SetPosition(1,bl.transform.position);
		
		lineRenderer = bl.GetComponent<LineRenderer>();
		lineRenderer.material.color = Color.white;
		lineRenderer.SetPosition(0,bl.transform.position);
		lineRenderer.SetPosition(1,tl.transform.position);

		// Curve points are local to this object, so TransformPoint maps each into world space, and
		// positionCount is reset every frame to match the array's length.
		Vector2[] points = gameObject.GetComponent<CalcCurve> ().curvePoints;
		lineRenderer = gameObject.GetComponent<LineRenderer>();
		lineRenderer.positionCount = points.Length;
		for (int i = 0; i < points.Length; i++)
		{
			Vector3 point = gameObject.transform.TransformPoint (points[i]);
			lineRenderer.SetPosition(i, point);
		}
	}
}
