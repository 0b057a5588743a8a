using UnityEngine;

public static class RectTransformExtension
{
    /// <summary>
    /// Anchor presets named vertical first: stretchLeft spans the parent's height at its left
    /// edge.
    /// </summary>
    public enum OriginPos
    {
        stretchLeft,
        centerStretch,
        stretchRight
    }

    /// <summary>
    /// Sets the anchors only; the offsets stay as they are.
    /// </summary>
    public static void SetAnchors(this RectTransform rt, OriginPos pos)
    {
        switch (pos)
        {
            case OriginPos.stretchLeft:
                rt.anchorMin = new Vector2(0, 0);
                rt.anchorMax = new Vector2(0, 1);
                break;
            case OriginPos.centerStretch:
                rt.anchorMin = new Vector2(0.5f, 0);
                rt.anchorMax = new Vector2(0.5f, 1);
                break;
            case OriginPos.stretchRight:
                rt.anchorMin = new Vector2(1, 0);
                rt.anchorMax = new Vector2(1, 1);
                break;
        }
    }
}
