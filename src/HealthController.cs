/*
 * Holds current and total health, both 100 by default, and the type and amount of a drop.
 */
using UnityEngine;

public class HealthController : MonoBehaviour
{
    public enum DropType
    {
        NONE,
        CASH,
        HEALTH,
        TIME
    }

    public float health = 100;
    public float TotalHealth = 100;
    // What the enemy leaves behind.
    public DropType dropType;
    public int dropValue;
}
