/*
 * Serializable account record that createPlayer in PlayerInGameManager fills from the creation
 * form and serializes with JsonUtility.ToJson as the POST body. Next to the basic player fields it
 * carries the strap, upload and mail flags, the consent flags, ftp and team.
 */
using System;
using UnityEngine;

[Serializable]
public class JSONPlayerComplet
{
    public int id;
    public int coins_number;
    public int bombs_number;
    public int time_played;
    public int total_distance;
    public int fitness_level;
    public double experience;
    public double success;
    public bool frog_unlocked;
    public bool pig_unlocked;
    public bool horse_unlocked;
    public string strava_token;
    public int ai_speed;
    public int hr_strap_type;
    public bool hr_strap_active;
    public bool strava_upload_active;
    /// <summary>
    /// createPlayer sets this to false explicitly. Numeric and bool fields it never assigns are
    /// serialized with their defaults, 0 or false.
    /// </summary>
    public bool send_f_i_t_per_mail;
    public int nb_points;
    public int nb_gems;
    public int online_race_number;
    public string pseudo;
    public string mail;
    public string firstname;
    public string name;
    public string pass;
    public bool name_agree;
    public bool news_letter_agree;
    public int sellerid;
    public int ftp;
    public bool agree_to_share_mail_with_client;
    public string team;
}
