/*
 * Holds race state as static fields shared across the game, plus a table of three time thresholds
 * for each of the eighteen tracks. Callers set ID and call UpdateTimes to load that track's
 * thresholds, and GetAchievedStars then compares raceTime against them. After ResetaTimes clears
 * the thresholds, no non-negative time earns a star.
 */
using UnityEngine;
 
public class RaceInfo
{
    public static int playerLap;
    public static int totalLaps = 3;
    public static int playerPosition = 1;
    public static string city = "sp";
    /// <summary>
    /// These defaults name the first race, sp-0, and its group.
    /// </summary>
    public static string level = "sp-0";
    public static float raceTime;
    /// <summary>
    /// While this is true, SoundController updates the engine and alarm audio on each physics step.
    /// </summary>
    public static bool isRacing = false;
 
    /// <summary>
    /// Once this is true, SoundController fades both of its sounds toward silence.
    /// </summary>
    public static bool hasFinishedRace = false;
 
    public static bool canRace = false;
 
    //Stars Requirements  Variables
    public static int ID = 0;
 
    //0 - 1star /1 - 2star / 2 - 3stars
    public static int firstStarRequirement = 0;
    /// <summary>
    /// Lower thresholds are stricter, so the third-star value is the smallest of a track's three.
    /// </summary>
    public static int secondStarRequirement = 0;
    public static int thirdStarRequirement = 0;
 
 
    //SP track 0
    public static int sp01 = 100;
    /// <summary>
    /// In each name, the letters give the group and the first digit the track within it: sp covers
    /// IDs 0 to 5, df covers 6 to 11 and rj covers 12 to 17. The last digit picks the threshold,
    /// with 1 going to thirdStarRequirement, 2 to second and 3 to first.
    /// </summary>
    public static int sp11 = 110;
    public static int sp21 = 80;
    public static int sp31 = 80;
    public static int sp41 = 180;
    public static int sp51 = 180;
 
 
 
    /// <summary>
    /// This middle tier feeds secondStarRequirement, and each value is 30 above the matching value
    /// in the block above.
    /// </summary>
    public static int sp02 = 130;
    public static int sp12 = 140;
    public static int sp22 = 110;
    public static int sp32 = 110;
    public static int sp42 = 210;
    public static int sp52 = 210;
 
 
    /// <summary>
    /// This loosest tier feeds firstStarRequirement, another 30 higher.
    /// </summary>
    public static int sp03 = 160;
    public static int sp13 = 170;
    public static int sp23 = 140;
    public static int sp33 = 140;
    public static int sp43 = 240;
    public static int sp53 = 240;
 
 
    //DF ROAD
    public static int df01 = 150;
    /// <summary>
    /// The df group uses the same layout and the same 30-step spacing between tiers.
    /// </summary>
    public static int df11 = 160;
    public static int df21 = 120;
    public static int df31 = 120;
    public static int df41 = 240;
    public static int df51 = 250;
 
 
 
    public static int df02 = 180;
    public static int df12 = 190;
    public static int df22 = 150;
    public static int df32 = 150;
    public static int df42 = 270;
    public static int df52 = 280;
 
 
    public static int df03 = 210;
    public static int df13 = 220;
    public static int df23 = 180;
    public static int df33 = 180;
    public static int df43 = 300;
    public static int df53 = 310;
 
 
    //Rio Track
    public static int rj01 = 130;
    /// <summary>
    /// The rj group uses the same layout for IDs 12 to 17.
    /// </summary>
    public static int rj11 = 120;
    public static int rj21 = 100;
    public static int rj31 = 100;
    public static int rj41 = 190;
    public static int rj51 = 190;
 
 
    public static int rj02 = 160;
    public static int rj12 = 150;
    public static int rj22 = 130;
    public static int rj32 = 130;
    public static int rj42 = 220;
    public static int rj52 = 220;
 
 
    public static int rj03 = 190;
    public static int rj13 = 180;
    public static int rj23 = 160;
    public static int rj33 = 160;
    public static int rj43 = 250;
    public static int rj53 = 250;
 
 
    public static int GetAchievedStars()
    {
        int achievedStatus = 0;
 
        // Each later test overwrites the earlier result, so the answer is the strictest threshold
        // beaten. With ID 0 (160, 130, 100), a raceTime of 120 passes the first two tests and
        // returns 2, while exactly 160 returns 0 because every test is strict.
        if (raceTime < firstStarRequirement)
        {
            achievedStatus = 1;
        }
 
        if (raceTime < secondStarRequirement)
        {
            achievedStatus = 2;
        }
 
        if (raceTime < thirdStarRequirement)
        {
            achievedStatus = 3;
        }
 
        return achievedStatus;
    }
 
    public static void ResetaTimes()
    {
        firstStarRequirement = 0;
        secondStarRequirement = 0;
        thirdStarRequirement = 0;
    }
    public static void UpdateTimes()
    {
        firstStarRequirement = 0;
        secondStarRequirement = 0;
        thirdStarRequirement = 0;
        // An ID outside 0 to 17 matches no case and leaves all three thresholds at the 0 set just
        // above.
        switch (ID)
        {
            //Sao Paulo Levels
            case 0:
                thirdStarRequirement = sp01;
                secondStarRequirement = sp02;
                firstStarRequirement = sp03;
                break;
            case 1:
                thirdStarRequirement = sp11;
                secondStarRequirement = sp12;
                firstStarRequirement = sp13;
                break;
            case 2:
                thirdStarRequirement = sp21;
                secondStarRequirement = sp22;
                firstStarRequirement = sp23;
                break;
            case 3:
                thirdStarRequirement = sp31;
                secondStarRequirement = sp32;
                firstStarRequirement = sp33;
                break;
            case 4:
                thirdStarRequirement = sp41;
                secondStarRequirement = sp42;
                firstStarRequirement = sp43;
                break;
            case 5:
                thirdStarRequirement = sp51;
                secondStarRequirement = sp52;
                firstStarRequirement = sp53;
                break;
 
            //DF Levels
            case 6:
                thirdStarRequirement = df01;
                secondStarRequirement = df02;
                firstStarRequirement = df03;
                break;
            case 7:
                thirdStarRequirement = df11;
                secondStarRequirement = df12;
                firstStarRequirement = df13;
                break;
            case 8:
                thirdStarRequirement = df21;
                secondStarRequirement = df22;
                firstStarRequirement = df23;
                break;
            case 9:
                thirdStarRequirement = df31;
                secondStarRequirement = df32;
                firstStarRequirement = df33;
                break;
            case 10:
                thirdStarRequirement = df41;
                secondStarRequirement = df42;
                firstStarRequirement = df43;
                break;
            case 11:
                thirdStarRequirement = df51;
                secondStarRequirement = df52;
                firstStarRequirement = df53;
                break;
 
 
            //RJ Levels
            case 12:
                thirdStarRequirement = rj01;
                secondStarRequirement = rj02;
                firstStarRequirement = rj03;
                break;
            case 13:
                thirdStarRequirement = rj11;
                secondStarRequirement = rj12;
                firstStarRequirement = rj13;
                break;
            case 14:
                thirdStarRequirement = rj21;
                secondStarRequirement = rj22;
                firstStarRequirement = rj23;
                break;
            case 15:
                thirdStarRequirement = rj31;
                secondStarRequirement = rj32;
                firstStarRequirement = rj33;
                break;
            case 16:
                thirdStarRequirement = rj41;
                secondStarRequirement = rj42;
                firstStarRequirement = rj43;
                break;
            case 17:
                thirdStarRequirement = rj51;
                secondStarRequirement = rj52;
                firstStarRequirement = rj53;
                break;
 
        }
    }
}
