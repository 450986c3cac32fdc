/*
 * Hides itself at start; public handlers open Heyzap's mediation test suite or toggle an FPS
 * counter.
 */
using UnityEngine;

public class DebugMode : MonoBehaviour {

	public GameObject FPSCounter;
	private bool activeFPS = false;

	// Use this for initialization
	void Start () {
		this.gameObject.SetActive (false);
	}

	public void ActivateMediationHeyzap(){
		HeyzapAds.ShowMediationTestSuite ();
	}

	public void ToggleFPS(){
		// Reads the counter's actual state, so the flag cannot drift.
		activeFPS = !FPSCounter.activeSelf;
		FPSCounter.SetActive (activeFPS);
	}
}
