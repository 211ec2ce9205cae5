/*
 * Survives scene loads, spawns the Chartboost prefab from Resources, and caches a rewarded video
 * unless the stored unlock flag is set.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using ChartboostSDK;
using UnityEngine;

public class androidAdsManager : MonoBehaviour
{
	void Awake ()
	{
		DontDestroyOnLoad (gameObject);
		Instantiate (Resources.Load ("Chartboost"));
	}

	void Start ()
	{
		bool videoIsUnlocked = ObscuredPrefs.GetBool ("androidIsUnlocked");
		if (!videoIsUnlocked) {
			Chartboost.cacheRewardedVideo (CBLocation.Default);
		}
	}
}
