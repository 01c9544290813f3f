/*
 * Tracks lap state and the player's live race position across five cars named "0Player" to
 * "4Player". Each physics step it ranks the player from the cars' waypoint counts and distances,
 * and it announces position changes. Each frame it copies its flags into RaceInfo.
 * TracksManager.Check advances the checkpoint and lap fields and sets the finish flags.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RaceControl : MonoBehaviour 
{
	[System.Serializable]
	public class CarPosition{
		public int waypoint = 0;
		public float dist = 0;
	}

	public GameObject[] checkpoints;
	
	public int checkpointCount;
	public int actualCheckpoint = -1;
	public int nextCheckpoint;
	public int actualLap = 1;
	
	public int minhaPosicao = -1;
	private int minhaPosicaoOld = -1;
	public AudioController audioController;

	public float[] lapsAndTimes;
	public float playerRaceTime = 0.00f;
	
	public bool isRacing = false;
	public bool hasFinishedRace;
	
	public Car[] car;

	void  Start (){
		GameObject audioContainer = GameObject.Find("AudioContainer");
		audioController = audioContainer.GetComponent<AudioController>();
		hasFinishedRace = false;
		RaceInfo.hasFinishedRace = hasFinishedRace;
		RaceInfo.playerLap = 1;
		
		// The scene must contain all five cars, or this lookup fails.
		car = new Car[5];
		for(int i = 0; i < 5; i++){
			GameObject tempPlayer = GameObject.Find(i + "Player");
			car[i] = tempPlayer.GetComponent<Car>();
		}
		ResetRaceData();
		// One lapsAndTimes entry per lap, so its length is the lap count.
		RaceInfo.totalLaps = lapsAndTimes.Length;
	}
	
	//rotina para resetar os parametros de posição, caso deseje descartar os recordes
	void  ResetRaceData (){
		for(int i = 0; i < 5; i++){
			actualCheckpoint = -1;
			actualLap = 1;
			checkpointCount = 0;
		}

		hasFinishedRace = false;
		isRacing = false;
		RaceInfo.raceTime = 0;
	}
	
	void FixedUpdate(){
		
		if(!RaceInfo.hasFinishedRace){
			//pega o maior dos waypoints já alcançados
			int auxBestNumWaypoint = -1;
			// The highest waypoint count among the cars is where the ranking starts.
			for(int i = 0; i < 5; i++){
				if(car[i].countWaypoint > auxBestNumWaypoint){
					auxBestNumWaypoint = car[i].countWaypoint;
				}

			}
			int tempPosicao = 0;
			// This walks waypoint counts from the leader down to the player's. Within each count,
			// a smaller distance to the next waypoint ranks higher. For example, with counts
			// {5,5,4,4,3} and the player at 4 with distance 2.0 against another car's 1.0, the two
			// cars at count 5 give 2, then 1.0 gives 3 and the player gives 4. Cars behind the
			// player are never counted.
			for(int auxWaypointIndex = auxBestNumWaypoint; auxWaypointIndex >=  car[Global.player].countWaypoint; auxWaypointIndex--){
				List<float> waypointList = new List<float>();
				for(int i = 0; i < 5; i++){
					if(car[i].countWaypoint == auxWaypointIndex){
						waypointList.Add(car[i].distNextWay);
					}
				}
				if(waypointList.Count > 0){
					waypointList.Sort();
					for(int i = 0; i < waypointList.Count; i++){
						tempPosicao++;
						if(waypointList[i] == car[Global.player].distNextWay){
							minhaPosicao = tempPosicao;
						}
					}
				}
			}
			if(minhaPosicaoOld != minhaPosicao){
				// The first computed position is stored silently, so only later changes play
				// "Position" followed by the number.
				if(minhaPosicaoOld != -1){
					audioController.playAudio("Position"+minhaPosicao);
				}
				minhaPosicaoOld = minhaPosicao;
			}
		}
	}
	
	void Update (){
		RaceInfo.isRacing = isRacing;
		RaceInfo.hasFinishedRace = hasFinishedRace;
		RaceInfo.playerLap = actualLap;
		RaceInfo.playerPosition = minhaPosicao;
		// Once RaceInfo.canRace is set, isRacing stays true until Check ends the race.
		if(RaceInfo.canRace){
			isRacing = true;
		}
	}
}
