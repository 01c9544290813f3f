/*
 * Singleton holding the player's ID, a running star total and per-track star records, all kept in
 * PlayerPrefs under keys prefixed with the ID. The total read at construction is replaced when
 * GameRaces sums the per-race keys.
 */
using UnityEngine;
 
public class PlayerInfo
{
 
    //Variável de instância Singleton
    private static readonly PlayerInfo _instance;
 
    public int ID = 1;
    public string nickname = string.Empty;
    public int stars;
    public bool isLogged;
 
    private PlayerInfo()
    {
        stars = PlayerPrefs.GetInt(ID.ToString() + ":Stars");
    }
 
    static PlayerInfo()
    {
        _instance = new PlayerInfo();
    }
 
    public static PlayerInfo Instance
    {
        get
        {
            return _instance;
        }
    }
 
    public int GetPistaStars(string pistaName)
    {
 
        return PlayerPrefs.GetInt(PlayerInfo.Instance.ID.ToString() + ":" + pistaName);
    }
 
    public void SavePistaStars(string pistaName, int numStars)
    {
        
        // Adds only the change from the stored record: raising a track from 2 to 3 stars adds 1,
        // and a lower result subtracts, because the record is overwritten either way.
        stars += numStars - PlayerPrefs.GetInt(PlayerInfo.Instance.ID.ToString() + ":" + pistaName);
        PlayerPrefs.SetInt(ID.ToString() + ":Stars", stars);
        
        PlayerPrefs.SetInt(PlayerInfo.Instance.ID.ToString() + ":" + pistaName, numStars);
        PlayerPrefs.SetInt(PlayerInfo.Instance.ID.ToString() + ":" + pistaName + ":locked", 1);
    }
 
 
 
    public int GetStarsInCity(string cityName)
    {
        int stars = 0;
        RaceVO[] raceVOArr = GameRaces.Instance.GetAllRaces();
        for (int count = 0; count < raceVOArr.Length; count++)
        {
            // Uses a substring match, so cityName sp counts sp-0 through sp-5.
            if (raceVOArr[count].name.IndexOf(cityName) > -1)
            {
                stars += GetPistaStars(raceVOArr[count].name);
            }
        }
 
        return stars;
    }
 
    public float GetBestTime()
    {
        return 0;
    }
 
    public int GetPlayerPosition()
    {
        return 1;
    }
}
