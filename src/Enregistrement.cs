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

    public Enregistrement(uint g, float f, int freq)
    {
        timestamp = g;
        dtime = new Dynastream.Fit.DateTime(g);
        distance = f;
        frequenceCardiaque = (short)freq;
        speed = 0;
    }
    public Enregistrement(Dynastream.Fit.DateTime dt, float f, int freq)
    {
        dtime = dt;
        timestamp = dt.GetTimeStamp();
        distance = f;
        frequenceCardiaque = (short)freq;
        speed = 0;
    }
    public Enregistrement(Dynastream.Fit.DateTime dt, float f, int freq,float v)
    {
        dtime = dt;
        timestamp = dt.GetTimeStamp();
        distance = f;
        frequenceCardiaque = (short)freq;
        if (v >=0 && v < 4096f)
        {
            speed = v;
        }
        else
        {
            speed = 0;
        }
        
    }
}
