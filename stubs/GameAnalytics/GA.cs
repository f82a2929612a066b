// Plain stand-in for the GameAnalytics Unity SDK's design events (GA.API.Design.NewEvent). Nothing
// is sent anywhere: every event is kept in GA.events and printed with Debug.Log.
using System.Collections.Generic;
using UnityEngine;

public class GA {
	public static readonly GA_API API = new GA_API();
	public static readonly List<GA_Event> events = new List<GA_Event>();
}

public class GA_API {
	public readonly GA_Design Design = new GA_Design();
}

public class GA_Design {
	public void NewEvent(string eventName) { Add(new GA_Event(eventName, null, null)); }
	public void NewEvent(string eventName, float eventValue) { Add(new GA_Event(eventName, eventValue, null)); }
	public void NewEvent(string eventName, Vector3 trackPosition) { Add(new GA_Event(eventName, null, trackPosition)); }

	static void Add(GA_Event e) {
		GA.events.Add(e);
		Debug.Log("GA event " + e);
	}
}

public class GA_Event {
	public readonly string eventName;
	public readonly float? value;
	public readonly Vector3? position;

	public GA_Event(string eventName, float? value, Vector3? position) {
		this.eventName = eventName;
		this.value = value;
		this.position = position;
	}

	public override string ToString() {
		if (value.HasValue) return eventName + " = " + value.Value;
		if (position.HasValue) return eventName + " at " + position.Value;
		return eventName;
	}
}
