/*
 * Builds the selected track and grid at scene start and drives lap logic from checkpoint hits.
 * Start picks a layout from RaceInfo.ID modulo 6, so IDs 0 and 6 share a layout. Load switches on
 * that layout's checkpoints, division, start line and decoration set. initNPCs then places the
 * cars on that layout's grid slots. Check is called with checkpoint collider names and updates the
 * active RaceControl, and on finish it plays results and unlocks achievements.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TracksManager : MonoBehaviour {
	public GameObject[] checkpointsTracks;
	public RaceControl raceControl;
	public GameObject[] tracksDivisions;
	public GameObject[] tracksStartLines;
	
	public GameObject[] normalElements;
	public GameObject[] mirroredElements;
	
	/// <summary>
	/// Indexed by car number, the same index as Global.player.
	/// </summary>
	public NPCPlayer[] player;
	/// <summary>
	/// One grid layout per track, indexed by RaceInfo.ID modulo 6.
	/// </summary>
	public NPCLevel[] vLevel;
	private AudioController audioController;
	[System.Serializable]
	public class NPCPlayer {
		public GameObject playerCar;
		public GameObject playerContainer;
		public GameObject playerHit;
		public GameObject playerPlane;
		public Car car;
	}
	[System.Serializable]
	public class NPCLevel {
		public Transform[] vTransform;
		public float rotacao;
	}
	
	void  Start (){
		GameObject audioContainer = GameObject.Find("AudioContainer");
		audioController = audioContainer.GetComponent<AudioController>();
		// Load must run before initNPCs and any Check call, because it selects the raceControl
		// that Check updates.
		Load((RaceInfo.ID % 6));
		initNPCs();
	}
	
	/// <summary>
	/// Builds a random permutation of 0 to 4 by redrawing until an unused value comes up. Then, in
	/// grand prix, it puts car npcId[i] on grid slot i. In time trial, it puts only the player's
	/// car on slot 0. It also stores each placed Car, which Check later uses for the finish
	/// animation.
	/// </summary>
	void initNPCs(){
		List<int> npcId = new List<int>();
		for(int i = 0; i < 5; i++){
			npcId.Add(-1);
		}
		
		int auxId = -1;
		for(int i = 0; i < 5; i++){
			bool bWhile=true;
			while(bWhile){
				bool bAchou = false;
				// The int overload of Random.Range excludes the upper bound, so values are 0 to 4.
				// Every slot therefore eventually finds an unused one.
				auxId = UnityEngine.Random.Range(0,5);
				for(int j = 0; j < 5; j++){
					if(npcId[j] == auxId){
						bAchou = true;
					}
				}
				if(!bAchou){
					bWhile = false;
					npcId[i] = auxId;
				}
			}
		}
		
		//if grand prix
		if (Global.gameModes == "grandPrix") {
			for (int i = 0; i < 5; i++) {
				// Grid slot i gets car npcId[i], so the grid order is shuffled for every grand prix
				// race.
				player[npcId[i]].playerCar.transform.position = vLevel[(RaceInfo.ID % 6)].vTransform[i].transform.position;
				
				Car auxCar = player[npcId[i]].playerCar.GetComponent<Car>();
				player[npcId[i]].car = auxCar;
				auxCar.heading = vLevel[(RaceInfo.ID % 6)].rotacao;
				// Heading and direction are set equal so the car starts facing along the grid
				// rotation.
				auxCar.direction = auxCar.heading;
				
				// The container and hit object follow the car to the slot, and the plane takes the
				// slot's rotation.
				player[npcId[i]].playerContainer.transform.position = vLevel[(RaceInfo.ID % 6)].vTransform[i].transform.position;
				player[npcId[i]].playerHit.transform.position = vLevel[(RaceInfo.ID % 6)].vTransform[i].transform.position;
				player[npcId[i]].playerPlane.transform.rotation = vLevel[(RaceInfo.ID % 6)].vTransform[i].transform.rotation;
			}
		} else { //else TimeTrial Mode - SOZINHO!
			player[Global.player].playerCar.transform.position = vLevel[(RaceInfo.ID % 6)].vTransform[0].transform.position;
			
			Car auxCar = player[Global.player].playerCar.GetComponent<Car>();
			player[Global.player].car = auxCar;
			auxCar.heading = vLevel[(RaceInfo.ID % 6)].rotacao;
			auxCar.direction = auxCar.heading;
			
			player[Global.player].playerContainer.transform.position = vLevel[(RaceInfo.ID % 6)].vTransform[0].transform.position;
			player[Global.player].playerHit.transform.position = vLevel[(RaceInfo.ID % 6)].vTransform[0].transform.position;
			player[Global.player].playerPlane.transform.rotation = vLevel[(RaceInfo.ID % 6)].vTransform[0].transform.rotation;
		}
	}
	
	void  Update (){
		
	}

	public void Load(int trackId) {
		// This resets the crash flag that Check reads at the finish for the no-collision
		// achievement.
		Global.hasCrashed = false;
		if(trackId >= 0 && trackId <= checkpointsTracks.Length){
			for(int i = 0; i < checkpointsTracks.Length; i++){
				if(i == trackId){
					checkpointsTracks[i].SetActiveRecursively(true);
					// Only the active track's checkpoint set keeps its RaceControl here. Check
					// updates this one.
					raceControl = checkpointsTracks[i].GetComponent<RaceControl>();
				}else{
					checkpointsTracks[i].SetActiveRecursively(false);
				}
			}
			for(int i = 0; i < tracksDivisions.Length; i++){
				tracksDivisions[i].SetActiveRecursively(false);
			}
			// Tracks share divisions in pairs: 0 and 1 use division 0, 2 and 3 use division 1, and
			// 4 and 5 use division 2.
			if(trackId == 0 || trackId == 1){
				tracksDivisions[0].SetActiveRecursively(true);
			}
			if(trackId == 2 || trackId == 3){
				tracksDivisions[1].SetActiveRecursively(true);
			}
			if(trackId == 4 || trackId == 5){
				tracksDivisions[2].SetActiveRecursively(true);
			}
			
			for(int i = 0; i < tracksStartLines.Length; i++){
				if(i == trackId){
					tracksStartLines[i].SetActiveRecursively(true);
				}else{
					tracksStartLines[i].SetActiveRecursively(false);
				}
			}
			// For race IDs up to 11, even tracks show the normal decorations and odd tracks the
			// mirrored ones. Above 11, only track 4 (normal) and track 5 (mirrored) show any, and
			// tracks 0 to 3 hide both. Each loop indexes both arrays with one index, so
			// normalElements and mirroredElements need the same length.
			if(RaceInfo.ID > 11){
				if(trackId > 3){
					
					if(trackId == 4){
						for(int i = 0; i < this.normalElements.Length; i++){
							normalElements[i].active = true;
							mirroredElements[i].active = false;
						}
						// Entries 2 and 3 are set again here, so both arrays need at least four
						// elements.
						normalElements[2].active = true;
						normalElements[3].active = true;
					}
					if(trackId == 5){
						for(int i = 0; i < this.mirroredElements.Length; i++){
							mirroredElements[i].active = true;
							normalElements[i].active = false;
						}
						mirroredElements[2].active = true;
						mirroredElements[3].active = true;
					}
				}else{
					for(int i = 0; i < this.normalElements.Length; i++){
						normalElements[i].active = false;
						mirroredElements[i].active = false;
					}
					for(int i = 0; i < this.mirroredElements.Length; i++){
						mirroredElements[i].active = false;
						normalElements[i].active = false;
					}
				}
			}else{
				if(trackId == 0 ||trackId == 2||trackId == 4){
					for(int i = 0; i < this.normalElements.Length; i++){
						normalElements[i].active = true;
						mirroredElements[i].active = false;
					}
				}
				if(trackId == 1 ||trackId == 3||trackId == 5){
					for(int i = 0; i < this.mirroredElements.Length; i++){
						mirroredElements[i].active = true;
						normalElements[i].active = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// The collider name's part after the first underscore is the checkpoint index; for example,
	/// "cp_3" gives 3. Crossing the expected checkpoint advances nextCheckpoint and
	/// checkpointCount, and out-of-order hits only update actualCheckpoint.
	/// </summary>
	public void Check(string colliderName) {
		string[] tempStrings = colliderName.Split('_');
		raceControl.actualCheckpoint = Convert.ToInt32(tempStrings[1]);
		
		if((raceControl.nextCheckpoint < raceControl.checkpoints.Length)
			&& (raceControl.nextCheckpoint == raceControl.actualCheckpoint)){
			raceControl.nextCheckpoint++;
			raceControl.checkpointCount++;
		}
		
		// After the last checkpoint, the next expected one wraps to 0, the start line.
		if((raceControl.nextCheckpoint == raceControl.checkpoints.Length)
			&& (raceControl.actualCheckpoint == raceControl.checkpoints.Length-1)){
			raceControl.nextCheckpoint = 0;
		}
		
		// With four checkpoints: crossing 0, 1, 2, 3 brings the count to 4 and wraps next to 0.
		// Crossing 0 again makes next 1 and the count 5, which exceeds 4, so the lap advances and
		// the count restarts at 1. The first crossing gives only 1, so it never counts as a lap.
		if((raceControl.actualCheckpoint == 0)&&(raceControl.nextCheckpoint == 1)&&(raceControl.checkpointCount > raceControl.checkpoints.Length)){
			raceControl.checkpointCount = 1;
			raceControl.actualLap++;
			// The final lap gets "LastLap" below instead of "Lap".
			if(raceControl.actualLap < raceControl.lapsAndTimes.Length){
				audioController.playAudio("Lap");
			}
		}
		
		if((raceControl.actualLap == (raceControl.lapsAndTimes.Length))&&(raceControl.checkpointCount == 1)){
			audioController.playAudio("LastLap");
		}else if(raceControl.actualLap > (raceControl.lapsAndTimes.Length)){
			if(!Global.hasCrashed){
				GameAchievements.Instance.UnlockAchievement(GameAchievements.NO_COLLISION);
			}
			if(raceControl.minhaPosicao == 1){
				audioController.playAudio("WinFinal");
				// Relies on initNPCs having stored the player's Car.
				player[Global.player].car.playAnimation("Comemorou");
			}else{
				audioController.playAudio("LooseFinal");
				player[Global.player].car.playAnimation("Derrota");
			}
			
			//TROFEUS
			if(raceControl.minhaPosicao == 1 && Global.gameModes == "grandPrix") {
				// Indices match SetPlayerChar, so 3 is CTRL and 4 is DASH.
				if(Global.player == 0) {//link
					GameAchievements.Instance.UnlockAchievement(GameAchievements.FIRST_PLACE_LINK);							
				} else if(Global.player == 1){//PINK
					GameAchievements.Instance.UnlockAchievement(GameAchievements.FIRST_PLACE_PINK);							
				} else if(Global.player == 2){//MAX
					GameAchievements.Instance.UnlockAchievement(GameAchievements.FIRST_PLACE_MAX);							
				} else if(Global.player == 3){//CTRL
					GameAchievements.Instance.UnlockAchievement(GameAchievements.FIRST_PLACE_CTRL);							
				} else if(Global.player == 4){//DASH
					GameAchievements.Instance.UnlockAchievement(GameAchievements.FIRST_PLACE_DASH);							
				}
			}
			
			raceControl.isRacing = false;
			// RaceControl.Update copies this into RaceInfo, which stops its position ranking in
			// FixedUpdate.
			raceControl.hasFinishedRace = true;

		}
	}
}
