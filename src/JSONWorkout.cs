/*
 * Serializable shapes for JsonUtility: a workout result with its time, counts and fit_file, and an
 * encrypted_data string with its length; the field names are the JSON keys.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;


[System.Serializable] // Obligatoire pour la sérialisation JSON
public class JSONWorkout
{
	public string id_workout;
	public int id_player;
	public int id_level;
	public float time;
	public int nb_players;
	public int rank;
	public int device_used;
	public int nb_players_touched;
	public int nb_points;
	public int nb_hurdle_contacts;
	public int fitness_level;
	public string fit_file;
	public int fit_file_length; 
}



[System.Serializable] 
public class JSONEncrypted{
    public string encrypted_data;
    public int length;
}
