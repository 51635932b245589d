// Stand-in for an offer-wall SDK (class APUnityPlugin). There is no offer wall here: showing it is
// logged.
using UnityEngine;

public static class APUnityPlugin
{
    public static void ShowAppliPromotionWall(string userId, bool rotate, bool animate)
    {
        Debug.Log("promotion wall shown");
    }
}
