/*
 * Tests Task.RulesSatisfied on a small grid by turning arrays of node ids into the node and edge
 * lists of a line. Each fact sets node or edge states on its own fresh Task, then checks the
 * result and the lists that Task fills: missingNodes, missingEdges, wrongSpots and wrongAreas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Path_Away;
using UnityEngine;
using Xunit;

// The rules that a level's exit checks, through Task on a 2 by 2 grid: nodes 0 to 8 row by row
// from the top, spots 0 to 3.
public class RulesTests
{
    private readonly Task task = new Task(2, 2, new Color(0.5f, 0.5f, 0.5f), new Color(1, 1, 1), new Color(0, 0, 0));

    private List<Node> Nodes(params int[] ids)
    {
        return ids.Select(id => task.Nodes[id]).ToList();
    }

    private List<Edge> Edges(params int[] ids)
    {
        // Pairs each id with the id before it, so {6, 3, 0} gives the edges 6-3 and 3-0: n ids
        // give n-1 edges.
        return ids.Skip(1).Select((id, i) => task.Nodes[ids[i]].FindEdge(task.Nodes[id])).ToList();
    }

    private bool Satisfied(int[] line, int[] touchSpotIDs, int[] touchSpotCount, int[] typeAs, int[] typeBs)
    {
        return task.RulesSatisfied(Nodes(line), Edges(line), touchSpotIDs, touchSpotCount, typeAs, typeBs);
    }

    private static readonly int[] None = new int[0];
    /// <summary>
    /// Over climbs the left side and crosses the top row, Middle crosses the centre row, and Around
    /// follows the bottom row and the right side.
    /// </summary>
    private static readonly int[] Over = { 6, 3, 0, 1, 2 };
    private static readonly int[] Middle = { 6, 3, 4, 5, 2 };
    private static readonly int[] Around = { 6, 7, 8, 5, 2 };

    [Fact]
    public void MarkedNodesAndEdgesMustLieOnTheLine()
    {
        task.Nodes[4].SetState(NodeState.Marked);
        task.Nodes[1].FindEdge(task.Nodes[2]).SetState(EdgeState.Marked);

        // Over passes edge 1-2 but skips node 4, so only the node is reported missing.
        Assert.False(Satisfied(Over, None, None, None, None));
        Assert.Equal(new[] { task.Nodes[4] }, task.missingNodes);
        Assert.Empty(task.missingEdges);
        Assert.False(Satisfied(Middle, None, None, None, None));
        Assert.Single(task.missingEdges);
        Assert.True(Satisfied(new[] { 6, 7, 4, 1, 2 }, None, None, None, None));
    }

    [Fact]
    public void TouchSpotsNeedExactlyTheirCount()
    {
        Assert.True(Satisfied(Middle, new[] { 3 }, new[] { 1 }, None, None));
        // Around runs along two sides of spot 3 (7-8 and 8-5), where Middle runs along one.
        Assert.False(Satisfied(Around, new[] { 3 }, new[] { 1 }, None, None));
        Assert.Equal(task.Spots[3], Assert.Single(task.wrongSpots));
        // A count array shorter than the spot array makes the call throw.
        Assert.Throws<Exception>(() => Satisfied(Middle, new[] { 3 }, None, None, None));
    }

    [Fact]
    public void AnAreaMustNotHoldBothAnAAndAB()
    {
        // Middle cuts spots 0 and 1 off from spots 2 and 3, but Around leaves all four spots in
        // one area.
        Assert.True(Satisfied(Middle, None, None, new[] { 0 }, new[] { 2 }));
        Assert.False(Satisfied(Around, None, None, new[] { 0 }, new[] { 2 }));
        Assert.Equal(new[] { 0, 1, 2, 3 }, Assert.Single(task.wrongAreas).OrderBy(id => id));

        // A border spot whose border edge is closed belongs to no area.
        task.Nodes[0].FindEdge(task.Nodes[3]).SetState(EdgeState.Closed);
        Assert.True(Satisfied(Around, None, None, new[] { 0 }, new[] { 2 }));
    }

    [Fact]
    public void OnlyABorderNodeCanBeTheExit()
    {
        // Node 4 is the centre node, so the call is refused and its state stays Normal.
        Assert.False(task.Nodes[4].SetState(NodeState.Exit));
        Assert.Equal(NodeState.Normal, task.Nodes[4].State);
        Assert.True(task.Nodes[2].SetState(NodeState.Exit));
    }
}
