/*
 * Serializable melee attack settings: reach, cooldown, animation length, damage and a timer hidden
 * from the Inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class Attack
{
    public bool attacking;
    public float range = 1.5f;
    public float coolDown = 2f;
    public float animationTime = 1f;
    public int damage = 1;
    [HideInInspector]
    public float timer = 2f;
}
