/*
 * Represents a grid point with an id, color and state, plus an adjacency list of edges. LinkToNode
 * keeps connections unique and registers each new edge on both nodes, so each side sees it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Node
{
    public int Id { get; }

    /// <summary>
    /// Changed only through SetState, which can refuse the change.
    /// </summary>
    public Path_Away.NodeState State { get; private set; }

    public Color Color { get; set; }

    List<Edge> edges = new List<Edge>();

    public IReadOnlyList<Edge> Edges { get; }
    public Node(int id, Color col, Path_Away.NodeState nodeState = Path_Away.NodeState.Normal)
    {
        Id = id;
        Edges = edges.AsReadOnly();

        State = nodeState;
        Color = col;

    }

    /// <summary>
    /// Refuses the Exit state for a node with four or more edges and returns false. Any other
    /// request is applied and returns true.
    /// </summary>
    public bool SetState(Path_Away.NodeState nodeState)
    {
        if(edges.Count >= 4 && nodeState == Path_Away.NodeState.Exit)
        {
            return false;
        }

        State = nodeState;

        return true;
    }

    public Edge FindEdge(Node otherNode)
    {
        return edges.Find(n => n.Nodes.Contains(otherNode));
    }

    /// <summary>
    /// True when every edge is Closed, and also when the node has no edges at all.
    /// </summary>
    public bool NodeIsIsland()
    {
        foreach (Edge e in edges)
        {
            if(e.State != Path_Away.EdgeState.Closed)
            {
                return false;
            }
        }
        return true;
    }



    /// <summary>
    /// When the two nodes are already linked, it returns the existing edge and ignores the color
    /// and state arguments. Neighbouring cells can therefore share edges without creating
    /// duplicates.
    /// </summary>
    public Edge LinkToNode(Node otherNode, Color edgeColor, Path_Away.EdgeState edgeState = Path_Away.EdgeState.Normal)
    {
        bool alreadyConnected = edges.SelectMany(n => n.Nodes).Contains(otherNode);
        if (alreadyConnected)
        {
            return edges.Find(n => n.Nodes.Contains(otherNode));
        }



        Edge edge = new Edge(this, otherNode, edgeColor, edgeState);
        edges.Add(edge);
        otherNode.edges.Add(edge);

        return edge;

    }
}
