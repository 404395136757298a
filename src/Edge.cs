/*
 * Models a connection between two nodes, storing both ends in construction order plus a color and
 * a state. Its id is order-independent, so the same pair always maps to the same number.
 */
using System.Collections.Generic;
using UnityEngine;

public class Edge
{
    private List<Node> nodes;
    public int Id { get; }

    public Color Color { get; set; }

    public IReadOnlyList<Node> Nodes { get; }

    public Node Node1
    {
        get { return nodes[0]; }
    }
    public Node Node2
    {
        get { return nodes[1]; }
    }

    /// <summary>
    /// True whenever the two node ids differ by anything other than 1.
    /// </summary>
    public bool IsSenkrecht
    {
        get
        {

            return Mathf.Abs(Node1.Id - Node2.Id) == 1 ? false : true;
        }
    }

    public Path_Away.EdgeState State { get; set; }

    public void SetState(Path_Away.EdgeState state)
    {
        State = state;
    }

    public Edge(Node nodeA, Node nodeB, Color edgeColor, Path_Away.EdgeState edgeState = Path_Away.EdgeState.Normal)
    {
        Id = GetEdgeId(nodeA.Id, nodeB.Id);
        nodes = new List<Node>(2) { nodeA, nodeB };
        Nodes = nodes.AsReadOnly();
        State = edgeState;
        Color = edgeColor;
    }

    /// <summary>
    /// Puts the smaller id in the hundreds and the larger in the units, so (7, 3) and (3, 7) both
    /// give 307. Ids stay distinct only while node ids are below 100.
    /// </summary>
    public static int GetEdgeId(int n, int m)
    {
        if (m <= n)
        {
            return m * 100 + n;
        }
        else
        {
            return n * 100 + m;
        }
    }

}
