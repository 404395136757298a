/*
 * Draws a thin 0.1-wide line segment of length one, either horizontal or vertical.
 */
using UnityEngine;

public class EndLineRenderer : MonoBehaviour
{
    LineRenderer line;

    void Start()
    {
        line = gameObject.GetComponent<LineRenderer>();
    }

    /// <summary>
    /// Depends on line being cached in Start. A horizontal segment runs from x1 to x1 + 1 at height
    /// y1. A vertical one sits at x1 + 0.5 and spans y1 + 0.5 down to y1 - 0.5.
    /// </summary>
    public void SetPoints(float x1, float y1, bool horizontal)
    {
        Debug.Log(line);
        line.positionCount = 2;
        float wi = 0.1f;
        line.startWidth = wi;
        line.endWidth = wi;
        
        if (horizontal)
        {
            line.SetPosition(0, new Vector3(x1, y1, 0));
            line.SetPosition(1, new Vector3(x1 + 1, y1, 0));
        }else

        {
            line.SetPosition(0, new Vector3(x1 + 0.5f, y1 + 0.5f, 0));
            line.SetPosition(1, new Vector3(x1 + 0.5f, y1 - 0.5f, 0));
        }
        
    }
}
