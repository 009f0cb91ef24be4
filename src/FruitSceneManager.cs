using UnityEngine;

public class FruitSceneManager : SceneBase
{
    protected override void Start()
    {
        base.Start();
        // The countdown follows the orientation saved in the manager, not the scene's own.
        ReSetOrientationByPlayer();
    }

    public bool OnGameEnd()
    {
        // Ending the game starts the next one through the same scene controller call.
        return OnGameStart();
    }
}

public static class FruitSetting
{
    public static float GetGameTime()
    {
        // Requires an object named "MainScripts" carrying a FruitSceneManager; otherwise this
        // throws.
        return GameObject.Find("MainScripts").GetComponent<FruitSceneManager>().GetGameTime();
    }
}
