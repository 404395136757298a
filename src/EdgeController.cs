/*
 * Reads the world positions of an edge's two endpoints from the first LineRenderer point of each
 * linked node controller.
 */
using UnityEngine;

public class EdgeController : MonoBehaviour
{
    public Edge Edge { get; set; }

    public NodeController nodeController1;
    public NodeController nodeController2;

    public Vector3 GetNode1Positions()
    {
        return nodeController1.gameObject.GetComponent<LineRenderer>().GetPosition(0);
    }

    public Vector3 GetNode2Positions()
    {
        return nodeController2.gameObject.GetComponent<LineRenderer>().GetPosition(0);

    }
}
