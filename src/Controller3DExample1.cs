using UnityEngine;

// The menu's player, who stands outside the door or walks inside.
public class Controller3DExample1 : MonoBehaviour
{
    public Vector3 outside, inside;
    bool isInside;

    public void togglePosition()
    {
        isInside = !isInside;
        LeanTween.moveLocal(gameObject, isInside ? inside : outside, 1);
    }
}
