using UnityEngine;

// A cash pickup; what is left in the scene is added when the level is complete.
public class Bonus : MonoBehaviour
{
    public int value;
}
