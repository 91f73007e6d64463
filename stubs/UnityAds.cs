// Stand-in for Unity Ads: the ad service is not rebuilt, so an ad asked for is logged and counted.
using UnityEngine;

public static class UnityAds
{
	public static int shown;

	public static void ShowDefaultAd()
	{
		shown++;
		Debug.Log("Ad shown");
	}
}
