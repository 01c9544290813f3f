/*
 * Holds one global-ranking row; CheckRankingAchievements fills every property except
 * allPlayersCount from the server reply.
 */
using UnityEngine;

public class GlobalPlayer {
	
	public GlobalPlayer(){}

	public int id {get; set;}

	public string nickname {get; set;}

	public int totalPlayers {get; set;}

	public float time {get; set;}

	public int position {get; set;}

	public int  allPlayersCount {get; set;}
}
