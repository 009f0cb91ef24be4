using UnityEngine;

public class ShowHideText : MonoBehaviour
{
  GameObject text;

  // Use this for initialization
  void Start()
  {
    // The path is relative to the root object "Game Canvas". Find returns nothing once the object
    // is inactive, so the reference is taken here while it is still visible.
    text = GameObject.Find("Game Canvas/Text");
  }

  // Update is called once per frame
  void Update()
  {
    // Backspace shows or hides the overlay text.
    if (Input.GetKeyDown(KeyCode.Backspace))
      text.SetActive(!text.activeSelf);
  } // end function Update

} // end class ShowHideText
