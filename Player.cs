/*
 * Property bag for a player entry: numeric id, nickname, track, the track's player count, a float
 * time and an integer position.
 */
using UnityEngine;

public class Player {
	public Player(){
		
	}
	public int id {
        get;
        set;
    }
	
	public string nickname {
        get;
        set;
    }
	
	public string track {
        get;
        set;
    }
	
	public int totalTrackPlayers {
		get;
		set;
	}
	
    public float time {
        get;
        set;
    }
	
	public int position {
        get;
        set;
    }
}
