// Plain stand-in for the Chartboost Unity SDK (namespace ChartboostSDK). No network: caching an
// interstitial makes one available at once (didCacheInterstitial); showing it raises
// didDisplayInterstitial, then didDismissInterstitial, as a viewer closing it would. Showing with
// nothing cached raises didFailToLoadInterstitial. As in the SDK, the Chartboost object outlives
// scene loads, with every component on it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK {
	public class Chartboost : MonoBehaviour {
		// didClick and didClose are never raised here: no viewer clicks, and a close is reported as
		// the dismiss.
#pragma warning disable 67
		public static event Action<CBLocation> didCacheInterstitial;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
		public static event Action<CBLocation> didDisplayInterstitial;
		public static event Action<CBLocation> didClickInterstitial;
		public static event Action<CBLocation> didCloseInterstitial;
		public static event Action<CBLocation> didDismissInterstitial;
#pragma warning restore 67

		static readonly List<CBLocation> cached = new List<CBLocation>();

		void Awake() {
			DontDestroyOnLoad(gameObject);
		}

		public static void cacheInterstitial(CBLocation location) {
			if (!cached.Contains(location)) cached.Add(location);
			if (didCacheInterstitial != null) didCacheInterstitial(location);
		}

		public static bool hasInterstitial(CBLocation location) {
			return cached.Contains(location);
		}

		public static void showInterstitial(CBLocation location) {
			if (!cached.Remove(location)) {
				if (didFailToLoadInterstitial != null) didFailToLoadInterstitial(location, CBImpressionError.NoAdFound);
				return;
			}
			Debug.Log("Chartboost interstitial shown at " + location);
			if (didDisplayInterstitial != null) didDisplayInterstitial(location);
			if (didDismissInterstitial != null) didDismissInterstitial(location);
		}
	}

	public class CBLocation {
		public static readonly CBLocation Default = new CBLocation("Default");

		readonly string name;

		CBLocation(string name) {
			this.name = name;
		}

		public override string ToString() {
			return name;
		}
	}

	public enum CBImpressionError {
		NoAdFound
	}
}
