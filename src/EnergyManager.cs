using System;
using UnityEngine;

// Energy to play missions, kept in PlayerPrefs: full on a new install, and one point comes back
// every 5 minutes after a spend.
public static class EnergyManager
{
    public const int MaxEnergy = 10;
    const double SecondsPerPoint = 300;

    public static int EnergyValue
    {
        get
        {
            int energy = PlayerPrefs.GetInt("Energy", MaxEnergy);
            DateTime since = new DateTime(long.Parse(PlayerPrefs.GetString("EnergyTime", "0")));
            int regained = (int)((DateTime.UtcNow - since).TotalSeconds / SecondsPerPoint);
            // Points that came back are saved, and the clock keeps what is left of the current point.
            if (energy + regained >= MaxEnergy)
                setEnergy(MaxEnergy, DateTime.UtcNow);
            else if (regained > 0)
                setEnergy(energy + regained, since.AddSeconds(regained * SecondsPerPoint));
            return Math.Min(energy + regained, MaxEnergy);
        }
    }

    public static float EnergyPercentage
    {
        get { return EnergyValue / (float)MaxEnergy; }
    }

    public static bool HasEnoughEnergyToPlay()
    {
        return EnergyValue >= 1;
    }

    public static void UseEnergy()
    {
        PlayerPrefs.SetInt("Energy", EnergyValue - 1);
    }

    public static void FillEnergy()
    {
        setEnergy(MaxEnergy, DateTime.UtcNow);
    }

    static void setEnergy(int energy, DateTime since)
    {
        PlayerPrefs.SetInt("Energy", energy);
        PlayerPrefs.SetString("EnergyTime", since.Ticks.ToString());
    }
}
