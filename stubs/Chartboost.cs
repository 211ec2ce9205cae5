// Stands in for the Chartboost SDK's rewarded videos. cacheRewardedVideo caches a video for a
// location; showRewardedVideo plays the cached one (the SDK caches the next by itself, as
// auto-caching does by default) and, on a later frame, raises didCompleteRewardedVideo with the
// reward; with nothing cached there, it raises didFailToLoadRewardedVideo with NoAdFound. The
// Chartboost component (on the "Chartboost" prefab, or made when first needed) runs the events.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");
		readonly string name;

		CBLocation(string name) { this.name = name; }

		public override string ToString() { return name; }
	}

	public enum CBImpressionError { NoAdFound }

	public class Chartboost : MonoBehaviour
	{
		// the reward a completed video gives, as the Chartboost dashboard would set it
		const int Reward = 1;

		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;

		static Chartboost instance;

		static Chartboost()
		{
			// a new world's scripts subscribe afresh
			Engine.WorldReset += () => { didCompleteRewardedVideo = null; didFailToLoadRewardedVideo = null; };
		}
		readonly List<CBLocation> cached = new List<CBLocation>();

		static Chartboost Instance {
			get {
				if (instance == null)
					new GameObject("Chartboost").AddComponent<Chartboost>();
				return instance;
			}
		}

		void Awake()
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			if (!Instance.cached.Contains(location))
				Instance.cached.Add(location);
		}

		public static void showRewardedVideo(CBLocation location)
		{
			Chartboost chartboost = Instance;
			Engine.Later(() => chartboost.Play(location));
		}

		void Play(CBLocation location)
		{
			if (cached.Contains(location)) {
				Debug.Log("Chartboost: rewarded video played at " + location);
				if (didCompleteRewardedVideo != null)
					didCompleteRewardedVideo(location, Reward);
			} else if (didFailToLoadRewardedVideo != null)
				didFailToLoadRewardedVideo(location, CBImpressionError.NoAdFound);
		}
	}
}
