/*
 * Subset of account settings that savePlayerSettingsCoroutine fills from Preferences and
 * PlayerPrefs, serializes with JsonUtility, encrypts and sends in a PUT.
 */
using System;
using UnityEngine;
[Serializable]
public class JSONPlayerSettings
{

    public int id;
    public int coins_number;
    public int bombs_number;
    public bool frog_unlocked;
    public bool pig_unlocked;
    public bool horse_unlocked;
    public string strava_token;
    public int ai_speed;
    public int hr_strap_type;
    public bool hr_strap_active;
    public bool strava_upload_active;
    public bool send_f_i_t_per_mail;
    public int ftp;
    /// <summary>
    /// savePlayerSettingsCoroutine never assigns this field, so the payload always carries 0 here.
    /// </summary>
    public int nb_gems;

}
