/*
 * Animates a LineRenderer as a thick horizontal bar whose width, and so its apparent size, grows
 * from a given start width up to a target. When the "inter" flag is set, it overshoots to a larger
 * target and then shrinks back. Start caches the renderer and gives it two points, and the
 * SetPoints coroutine then steps the width every few milliseconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CircleRenderer : MonoBehaviour
{
    /// <summary>
    /// Final resting width of the bar; the overshoot target is derived from it.
    /// </summary>
    public float Width;
    /// <summary>
    /// Current animated width, kept between calls so other code can reset it before the next
    /// animation.
    /// </summary>
    public float actualWidth;

    LineRenderer line;

    void Start()
    {
        line = gameObject.GetComponent<LineRenderer>();
        line.positionCount = 2;
        line.startWidth = actualWidth;
        line.endWidth = actualWidth;
    }

    /// <summary>
    /// Must run after Start, because it writes widths through the cached line field. Each step adds
    /// 0.2 and clamps to the target, so a start of 0.01 and a Width of 1 reaches 1.0 after five
    /// steps (0.01 + 1.0 = 1.01, clamped to 1). The right endpoint sits one unit further right, so
    /// the bar centres on x1 + 0.5.
    /// </summary>
    public IEnumerator SetPoints( float x1, float y1, float startWidth, bool inter)
    {
        actualWidth = startWidth;
        float actualAlignment = actualWidth / 2;
        float newWidth = Width;
        if (inter)
        {
            newWidth = Width * 1.65f;
        }
        while (actualWidth < newWidth)
        {
            gameObject.GetComponent<LineRenderer>().SetPosition(0, new Vector3(x1 - actualAlignment, y1, 0));
            gameObject.GetComponent<LineRenderer>().SetPosition(1, new Vector3(x1 + actualAlignment + 1, y1, 0));
            actualWidth += 0.2f;
            actualWidth = Mathf.Min(actualWidth, newWidth);
            actualAlignment = (actualWidth - 1) / 2;
            line.startWidth = actualWidth;
            line.endWidth = actualWidth;
            yield return new WaitForSeconds(0.005f);
        }
        // Shrinks by 0.2 per step, clamped so the width never drops below Width.
        if (inter)
        {
            while (actualWidth > Width)
            {
                gameObject.GetComponent<LineRenderer>().SetPosition(0, new Vector3(x1 - actualAlignment, y1, 0));
                gameObject.GetComponent<LineRenderer>().SetPosition(1, new Vector3(x1 + actualAlignment + 1, y1, 0));
                actualWidth -= 0.2f;
                actualWidth = Mathf.Max(actualWidth, Width);
                actualAlignment = (actualWidth - 1) / 2;
                line.startWidth = actualWidth;
                line.endWidth = actualWidth;
                yield return new WaitForSeconds(0.005f);
            }
        }
    }
}
