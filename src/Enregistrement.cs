/*
 * Holds one recorded sample of a session: its time as both a FIT DateTime and a raw timestamp,
 * plus distance, heart rate and speed. Each timed constructor fills both time fields from
 * whichever form it is given.
 */
using System;
using UnityEngine;
using easy;
using Dynastream.Fit;




public class Enregistrement
{
    public long timestamp;
    public float distance;
    public long tempsActivite;
    public short frequenceCardiaque;
    public Dynastream.Fit.DateTime dtime;
    public float speed;

    public Enregistrement()
    {

    }

    public Enregistrement(uint horodatage, float dist, int freq)
    {
        timestamp = horodatage;
        dtime = new Dynastream.Fit.DateTime(horodatage);
        distance = dist;
        // The heart rate is narrowed from int to short.
        frequenceCardiaque = (short)freq;
        speed = 0;
    }
    public Enregistrement(Dynastream.Fit.DateTime dt, float dist, int freq)
    {
        dtime = dt;
        timestamp = dt.GetTimeStamp();
        distance = dist;
        frequenceCardiaque = (short)freq;
        speed = 0;
    }
    public Enregistrement(Dynastream.Fit.DateTime dt, float dist, int freq,float vitesse)
    {
        dtime = dt;
        timestamp = dt.GetTimeStamp();
        distance = dist;
        frequenceCardiaque = (short)freq;
        // Speeds outside 0 up to just under 4096 are stored as 0, so -1 and 5000 both become 0.
        if (vitesse >=0 && vitesse < 4096f)
        {
            speed = vitesse;
        }
        else
        {
            speed = 0;
        }
        
    }
}
