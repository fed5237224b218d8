/*
 * Serializable record for a single item of gear: an id, power, effect and accuracy stats, a price,
 * an owned flag and a gear type. The constructor sets only the three stats; GearManager assigns
 * the id from its array index and marks items owned from saved unlock data.
 */
using System;
using UnityEngine;

[Serializable]
public class Gear
{
    public enum TYPE
    {
        UNIFORM,
        BOOTS,
        BALL
    }
    [SerializeField] private int id;
    [SerializeField] private int power;
    [SerializeField] private int effect;
    [SerializeField] private int accuracy;
    [SerializeField] private int price;
    [SerializeField] private bool owned;
    [SerializeField] private TYPE gearType;

    public Gear(int power, int effect, int accuracy)
    {
        this.power = power;
        this.effect = effect;
        this.accuracy = accuracy;
    }

    internal void SetOwned()
    {
        owned = true;
    }

    public int GetID() { return id; }
    public int GetPower() { return power; }
    public int GetEffect() { return effect; }
    public int GetAccuracy() { return accuracy; }
    internal int GetPrice() { return price; }
    internal bool IsOwned() { return owned; }

    public void SetId(int i)
    {
        this.id = i;
    }
}
