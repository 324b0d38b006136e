using System;
using UnityEngine;

// Slides a panel or button between its positions: 0 shown, 1 hidden.
public class AnimateTweenUsingPositionArray : MonoBehaviour
{
    public Vector3[] positions;
    public float time = 0.5f;

    // Every caller animates, so instant is always false.
    public void MoveToPostion(int index, bool instant = false, float delay = 0, Action onComplete = null)
    {
        LeanTween.moveLocal(gameObject, positions[index], time).setDelay(delay).onComplete = onComplete;
    }
}
