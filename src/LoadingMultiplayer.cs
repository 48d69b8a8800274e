/*
 * Each frame while a multiplayer launch runs, copies the room setup progress from RaceManager into
 * the loading slider, if that slider exists.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class LoadingMultiplayer : MonoBehaviour {

	public virtual void Start() {
	}

	public virtual void Update() {
		if (Global.lanciandoMultiplayer) {
	        RaceManager raceManager = RaceManager.getInstance();
	        if (GameObject.Find("SliderLoadingMultiplayer")) {
	        	GameObject.Find("SliderLoadingMultiplayer").GetComponent<Slider>().value = raceManager.mRoomSetupProgress;
	        }
	    }
	}
}
