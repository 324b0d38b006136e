using UnityEngine;

public class AIController : MonoBehaviour
{
    // Set by the HUD when the mission is over, so the enemy stays idle.
    public bool hudOverride;
    Vector3 defaultLocation;

    void Start()
    {
        defaultLocation = transform.position;
    }

    public void MoveToDefaultLocation()
    {
        transform.position = defaultLocation;
    }

    public void OnAttackEnd()
    {
        GetComponent<Animator>().SetBool("Attacking", false);
    }
}
