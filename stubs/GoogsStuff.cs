// Stand-in for the ad service's glue, written for this project (not the ad service's code): no ads
// and no network; it prints what the service would show.
using UnityEngine;

public class GoogsStuff {
	public static readonly GoogsStuff Instance = new GoogsStuff();

	public bool IsInitialized { get; private set; }

	public void Init() {
		IsInitialized = true;
		Debug.Log("ads: service started");
	}

	public void ShowTopBanner(bool show) {
		Debug.Log(show ? "ads: top banner shown" : "ads: top banner hidden");
	}
}
