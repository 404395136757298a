/*
 * Represents one square cell of a task grid, built from four corner nodes and the four edges
 * between them. Because edges come from LinkToNode, a cell reuses edges already created by
 * adjacent cells. Its id encodes its row and column within the parent task's width, which the
 * border check relies on.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spot
{
    /// <summary>
    /// Kept in the fixed order left, top, right, bottom, which the four side properties index into.
    /// </summary>
    private List<Edge> edges;
    private List<Node> nodes;
    public int numTouches;
    public int ID
    {
        get;
    }

    public List<Edge> Edges
    {
        get;
    }

    public Edge LeftEdge
    {
        get { return edges[0]; }
    }
    public Edge TopEdge
    {
        get { return edges[1]; }
    }
    public Edge RightEdge
    {
        get { return edges[2]; }
    }
    public Edge BottomEdge
    {
        get { return edges[3]; }
    }

    public IReadOnlyList<Node> Nodes
    {
        get;
    }

    public int X { get; }

    public int Y { get; }

    public Color Color { get; set; }

    public Task FatherTask { get; }


    public Spot(int id, Node downLeft, Node upLeft, Node upRight, Node downRight, Task task, int x, int y)
    {

        ID = id;
        X = x;
        Y = y;
        // Corners are listed clockwise from bottom-left, and the edge list below pairs them to
        // match the side order.
        nodes = new List<Node>(4) { downLeft, upLeft, upRight, downRight };
        Nodes = nodes.AsReadOnly();
        edges = new List<Edge>(4) { downLeft.LinkToNode(upLeft, downLeft.Color, Path_Away.EdgeState.Normal),
                                    upLeft.LinkToNode(upRight, upLeft.Color, Path_Away.EdgeState.Normal),
                                    downRight.LinkToNode(upRight, downRight.Color, Path_Away.EdgeState.Normal),
                                    downLeft.LinkToNode(downRight, downLeft.Color, Path_Away.EdgeState.Normal)};
        Edges = edges;
        FatherTask = task;

    }

    /// <summary>
    /// Returns how many of the four corners are in the given state, from 0 to 4.
    /// </summary>
    public int getNoNodesWithState(Path_Away.NodeState state)
    {
        int counter = 0;

        foreach (Node n in Nodes)
        {
            if (n.State == state)
            {
                counter += 1;
            }
        }

        return counter;
    }

    /// <summary>
    /// Returns false if any side on the outer border of the grid is Closed. Cells are numbered row
    /// by row, so with Width 4 and 12 cells, ID 8 lies in the bottom row (8 &gt;= 12 - 4) and the
    /// left column (8 % 4 == 0). Its bottom and left edges are checked, and its top and right edges
    /// are not.
    /// </summary>
    public bool BorderEdgeIssueIsOkay()
    {
        if (ID < FatherTask.Width && TopEdge.State == Path_Away.EdgeState.Closed)
        {
            return false;
        }

        if (ID >= FatherTask.Spots.Count - FatherTask.Width && BottomEdge.State == Path_Away.EdgeState.Closed)
        {
            return false;
        }

        if (ID % FatherTask.Width == 0 && LeftEdge.State == Path_Away.EdgeState.Closed)
        {
            return false;
        }

        if (ID % FatherTask.Width == FatherTask.Width - 1 && RightEdge.State == Path_Away.EdgeState.Closed)
        {
            return false;
        }
        return true;

    }
}
