using UnityEngine;

// Where one enemy stands, and what it is.
public class LevelPositionData : MonoBehaviour
{
    public enum PositionType
    {
        STANDING,
        STANDINGANGRY
    }

    public int prefabID;
    public float damage;
    public float health;
    public HealthController.DropType dropType;
    public int dropValue;
    public PositionType type;
}
