// Stand-in for the ad SDK bridge (ADHelper). No banner or interstitial is shown.
// A rewarded video counts as watched at once: the SDK reports it to the game as a native plug-in does,
// by calling the method "AdCallBack" with the video type on the object named "SHOP" (the game's GUI_shop).
using UnityEngine;

public class ADHelper
{
    public static ADHelper Instance = new ADHelper();

    public bool GetADStatus()
    {
        return true;
    }

    public void ShowBanner(string placement)
    {
    }

    public void CloseBanner()
    {
    }

    public void ShowInsert(string placement)
    {
    }

    public void ShowRewardVideo(string type)
    {
        foreach (MonoBehaviour receiver in GameObject.Find("SHOP").GetComponentsInChildren<MonoBehaviour>())
        {
            System.Reflection.MethodInfo callback = receiver.GetType().GetMethod("AdCallBack");
            if (callback != null) { callback.Invoke(receiver, new object[] { type }); }
        }
    }
}
