using UnityEngine;

/// <summary>
/// The player's figures. UID and isFirstLogin are kept in PlayerPrefs so a restart finds the same
/// player; the rest comes from the server.
/// </summary>
public class ApplicationData : Singleton<ApplicationData>
{
    public int COIN;
    public int ENERGY;
    public int CURRENT_LEVEL;
    public int SELECT_MONSTERINT;
    public int SELECT_REWARDINT;
    public int maxCount;

    public string UID
    {
        get { return PlayerPrefs.GetString("UID", ""); }
        set { PlayerPrefs.SetString("UID", value); PlayerPrefs.Save(); }
    }

    public int isFirstLogin
    {
        get { return PlayerPrefs.GetInt("isFirstLogin", 0); }
        set { PlayerPrefs.SetInt("isFirstLogin", value); PlayerPrefs.Save(); }
    }
}
