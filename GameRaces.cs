/*
 * Keeps the fixed list of eighteen races in a singleton and answers questions about their order,
 * lock state and completion. Building the list also totals each race's saved stars from
 * PlayerPrefs into PlayerInfo.Instance.stars. Methods that step to a neighbouring race treat a
 * race's id as its array index. That holds because ids 0 to 17 are assigned in array order.
 */
using UnityEngine;
 
public class GameRaces
{
    private RaceVO[] racesVO = null;
 
    public GameRaces()
    {
        CreateGameRaces();
    }
 
    private static readonly GameRaces _instance = new GameRaces();
 
    public static GameRaces Instance
    {
        get
        {
            return _instance;
        }
    }
    /// <summary>
    /// True for the first race (id 0) or when the race at index id - 1 is unlocked, so sp-2 checks
    /// racesVO[1]. An unknown name makes GetRace return null, and the .id access then throws.
    /// </summary>
    public bool isPreviousEnabled(string pistaName)
    {
        if (GetRace(pistaName).id > 0)
        {
            if (!racesVO[GetRace(pistaName).id - 1].locked) return true;
        }
        else return true;
        return false;
    }
    private int GetRacesUnlocked()
    {
        int retorno = 0;
        for (int c = 0; c < racesVO.Length; c++)
        {
            if (!GetRace(c).locked) retorno++;


        }
        return retorno;
    }
    /// <summary>
    /// Returns true at most once per player ID. It does so only when every race is unlocked and the
    /// ID:completed key is still 0, and it then sets that key to 1 so later calls return false.
    /// </summary>
    public bool RacesCleared()
    {
        if (GetRacesUnlocked() >= racesVO.Length)
        {
            if (PlayerPrefs.GetInt(PlayerInfo.Instance.ID + ":completed") == 0)
            {
                PlayerPrefs.SetInt(PlayerInfo.Instance.ID + ":completed", 1);
                return true;
            }
            else return false;
        }
        else return false;
    }
    public void EnableRace(string raceName)
    {
        GetRace(raceName).locked = false;
    }
 
    public void EnableRace(int id)
    {
        GetRace(id).locked = false;
    }
 
    public RaceVO GetNextRace(string name)
    {
        // Guards the i + 1 below: only ids 0 to 16 reach the loop, so sp-5 (id 5) returns df-0 and
        // rj-5 returns null.
        if (GetRace(name).id < racesVO.Length - 1)
        {
            for (int i = 0; i < racesVO.Length; i++)
            {
                if (racesVO[i].name == name)
                {
                    return racesVO[i + 1];
                }
            }
        }
 
        return null;
    }
    public bool IsLastRace(string trackName)
    {
        for (int i = 0; i < racesVO.Length; i++)
        {
            // Matches only the name stored at the final index, which is rj-5.
            if (racesVO[i].name == trackName && i == (racesVO.Length - 1))
            {
                return true;
            }
        }
        return false;
    }
    public RaceVO GetNextRace(int id)
    {
        if (GetRace(id).id < racesVO.Length - 1)
        {
            for (int i = 0; i < racesVO.Length; i++)
            {
                if (racesVO[i].id == id)
                {
                    return racesVO[i + 1];
                }
            }
        }
 
        return null;
    }
 
    public void CreateGameRaces()
    {
        racesVO = new RaceVO[18];
 
        racesVO[0] = new RaceVO(0, "sp-0", 0, "sp");
        racesVO[1] = new RaceVO(1, "sp-1", 2, "sp");
        racesVO[2] = new RaceVO(2, "sp-2", 4, "sp");
        racesVO[3] = new RaceVO(3, "sp-3", 6, "sp");
        racesVO[4] = new RaceVO(4, "sp-4", 8, "sp");
        racesVO[5] = new RaceVO(5, "sp-5", 10, "sp");
 
        racesVO[6] = new RaceVO(6, "df-0", 12, "df");
        racesVO[7] = new RaceVO(7, "df-1", 14, "df");
        racesVO[8] = new RaceVO(8, "df-2", 16, "df");
        racesVO[9] = new RaceVO(9, "df-3", 18, "df");
        racesVO[10] = new RaceVO(10, "df-4", 20, "df");
        racesVO[11] = new RaceVO(11, "df-5", 22, "df");
 
        racesVO[12] = new RaceVO(12, "rj-0", 24, "rj");
        racesVO[13] = new RaceVO(13, "rj-1", 26, "rj");
        racesVO[14] = new RaceVO(14, "rj-2", 28, "rj");
        racesVO[15] = new RaceVO(15, "rj-3", 30, "rj");
        racesVO[16] = new RaceVO(16, "rj-4", 32, "rj");
        racesVO[17] = new RaceVO(17, "rj-5", 34, "rj");
 
        CalculatePlayerStars();
    }
 
    public void CalculatePlayerStars()
    {
        int totalStars = 0;
        for (int count = 0; count < racesVO.Length; count++)
        {
 
            // The per-race key is ID:name, such as 1:sp-0; a missing key reads as 0, so unplayed
            // races add nothing.
            totalStars += PlayerPrefs.GetInt(PlayerInfo.Instance.ID + ":" + racesVO[count].name);
 
        }
 
        // Overwrites the total that the PlayerInfo constructor read from its ID:Stars key.
        PlayerInfo.Instance.stars = totalStars;
 
    }
 
    public RaceVO GetRace(string name)
    {
        for (int i = 0; i < racesVO.Length; i++)
        {
            if (racesVO[i].name == name)
            {
                return racesVO[i];
            }
        }
 
        return null;
    }
 
    public RaceVO GetRace(int id)
    {
        for (int i = 0; i < racesVO.Length; i++)
        {
            if (racesVO[i].id == id)
            {
                return racesVO[i];
            }
        }
 
        return null;
    }
 
    public RaceVO[] GetAllRaces()
    {
        // Returns the internal array itself, so changes to its elements are seen through every
        // later call on this singleton.
        return racesVO;
    }
 
    public RaceVO GetLastRacedRace()
    {
        int tam = racesVO.Length;
        int lastIndex = 0;
        for (int count = 0; count < tam; count++)
        {
            // Keeps the highest index whose predecessor is unlocked and whose requirements the
            // player's stars meet. With 5 stars and requirements 0, 2, 4, 6, it ends at index 2 if
            // race 1 is unlocked; if nothing later qualifies, index 0 is returned.
            if (GameRaces.Instance.isPreviousEnabled(racesVO[count].name) && PlayerInfo.Instance.stars >= racesVO[count].requirements) lastIndex = count;
        }
        return racesVO[lastIndex];
    }
 
 
}
