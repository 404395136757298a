/*
 * Links a node model to its scene object, reading the node's position from the first point of the
 * attached LineRenderer.
 */
using UnityEngine;

public class NodeController : MonoBehaviour
{
    public Node Node { get; set; }

    public Vector3 GetNodePosition()
    {
        return  gameObject.GetComponent<LineRenderer>().GetPosition(0);
    }
}
