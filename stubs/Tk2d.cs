// Stand-in for 2D Toolkit (tk2d): NOT the real library. Components that only hold the values the
// game's scripts set; nothing is drawn.
using UnityEngine;

public class tk2dCamera : Component
{
}

public class tk2dSprite : Component
{
}

public class tk2dClippedSprite : Component
{
    public Rect ClipRect;
}

public class tk2dUIProgressBar : Component
{
    public float Value;
}

public class tk2dUIScrollableArea : Component
{
    public float Value;
    public void SetScrollPercentWithoutEvent(float percent) { Value = percent; }
}
