using UnityEngine;

// A mission's layout, loaded from Resources/LevelDetails.
public class LevelSpawnDef : MonoBehaviour
{
    public string levelDescription;
    public LevelPositionData[] positions;
    public Transform playerPosition;
}
