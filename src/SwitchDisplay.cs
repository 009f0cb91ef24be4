/*
 * Pressing J reassigns which displays the three warp cameras, found by name, render to, toggling
 * between two fixed layouts.
 */
using UnityEngine;

public class SwitchDisplay : MonoBehaviour
{
  // Use this for initialization
  void Start()
  {
  }

  // Update is called once per frame
  void Update()
  {
    if (Input.GetKeyDown(KeyCode.J))
    {
      GameObject WarpCameraLeft = GameObject.Find("WarpCameraLeft");
      GameObject WarpCameraCenter = GameObject.Find("WarpCameraCenter");
      GameObject WarpCameraRight = GameObject.Find("WarpCameraRight");
      // Nothing changes when no object named WarpCameraCenter is found.
      if (WarpCameraCenter != null)
      {
        // targetDisplay is a zero-based display index. With left on 0 the layout becomes left 2,
        // centre 0, right 1; with left on 2 it returns to 0, 1, 2; any other value leaves all
        // three unchanged.
        if (WarpCameraLeft.GetComponent<Camera>().targetDisplay == 0)
        {
          WarpCameraLeft.GetComponent<Camera>().targetDisplay = 2;
          WarpCameraCenter.GetComponent<Camera>().targetDisplay = 0;
          WarpCameraRight.GetComponent<Camera>().targetDisplay = 1;
        }
        else if (WarpCameraLeft.GetComponent<Camera>().targetDisplay == 2)
        {
          WarpCameraLeft.GetComponent<Camera>().targetDisplay = 0;
          WarpCameraCenter.GetComponent<Camera>().targetDisplay = 1;
          WarpCameraRight.GetComponent<Camera>().targetDisplay = 2;
        }
      }
    } // end if KeyCode.J

  } // end function Update

} // end class SwitchDisplay
