using UnityEngine;

public class ToggleBackgroundColor : MonoBehaviour
{
  Main main;

  // Use this for initialization
  void Start()
  {
    main = GameObject.Find("QuadFull").GetComponent<Main>();
  } // end function Start

  // Update is called once per frame
  void Update()
  {
    // Space toggles between each projector's own background colour and black, which Main reads
    // every frame.
    if (Input.GetKeyDown(KeyCode.Space))
      main.showColor = !main.showColor;
  } // end function Update

} // end class ToggleBackgroundColor
