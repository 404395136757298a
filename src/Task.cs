/*
 * Builds a rectangular board of width by height cells (Spot) joined by (width+1) by (height+1)
 * corner nodes, then checks a drawn solution against four rules. RulesSatisfied runs every check,
 * and each one clears and refills a public list of offenders (missingEdges, missingNodes,
 * wrongSpots, wrongAreas), so a caller can read what failed after the call. The area rule stores
 * the solution edges in a field and flood-fills cells across edges that are not in the solution.
 * Each resulting area that holds both an A-type and a B-type cell ID is flagged. Spots is
 * row-major with each index equal to the cell's ID, which the flood fill relies on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Path_Away;
using UnityEngine;

public class Task
{
    public List<Node> asList;
    public List<Edge> Edges { get; private set; }
    public int Width { get; }
    public int Height { get; }

    public Node[] Nodes { get; private set; }
    public Color BackgroundColor { get; }
    public Color GridColor { get; }
    public Color SolutionColor { get; }
    public Color EndColor { get; }
    public Color MarkedColor { get; }

    public Spot[,] Grid { get; private set; }
    public List<Spot> Spots;

    /// <summary>
    /// A node with fewer than four edges is treated as lying on the outer border of the board.
    /// </summary>
    public virtual IEnumerable<Node> OnBorderNodes =>
        Nodes.Where(n => n.Edges.Count < 4);
    

    public List<Edge> missingEdges = new List<Edge>();
    public List<Node> missingNodes = new List<Node>();
    public List<Spot> wrongSpots = new List<Spot>();
    public List<List<int>> wrongAreas = new List<List<int>>();
    public List<List<int>> allAreasIDs = new List<List<int>>();


    private List<Edge> solutionEdges;

    public Task(int width, int height, Color gridColor, Color solutionColor, Color backgroundColor)
    {
        Width = width;
        Height = height;
        BackgroundColor = backgroundColor;
        GridColor = gridColor;
        SolutionColor = solutionColor;
        // End and marked colours start out the same as the solution colour.
        EndColor = solutionColor;
        MarkedColor = solutionColor;

        // Nodes are indexed row by row as row*(width+1)+column, so a 2 by 2 board has 9 nodes,
        // numbered 0 to 8.
        Nodes = new Node[(width+1) * (height+1)];
        Grid = new Spot[width, height];

        for (var i = 0; i < Nodes.Length; i++)
        {
            Nodes[i] = new Node(i, GridColor, NodeState.Normal);
        }

        for (var i = 0; i < height; i++)
        {
            for (var j = 0; j < width; j++)
            {
                // Each cell gets ID i*width+j, its four corner nodes and its column and row. For
                // width 2, the cell at j=1, i=0 gets nodes 4, 1, 2 and 5.
                Grid[j, i] = new Spot(
                    i * width + j,
                    Nodes[(i + 1) * (width + 1) + j],
                    Nodes[i * (width + 1) + j], 
                    Nodes[i * (width + 1) + j + 1],
                    Nodes[(i + 1) * (width + 1) + j + 1],
                    this,
                    j, i);
            }
        }

        // Filling rows in the outer loop keeps the list index equal to each cell's ID, which
        // FindAllSpots uses for neighbour lookups.
        Spots = new List<Spot>();
        for (var i = 0; i < Grid.GetLength(1); i++)
        {
            for (var j = 0; j < Grid.GetLength(0); j++)
            {
                Spots.Add(Grid[j, i]);
            }
        }

        // This runs after the cells are built, so it collects the edges the nodes hold by then.
        // Distinct keeps an edge listed by more than one node only once.
        Edges = Nodes.SelectMany(n => n.Edges).Distinct().ToList();
    }

    /// <summary>
    /// Returns the first node in the Start state, or null if there is none.
    /// </summary>
    public Node GetStartNode()
    {
        foreach (var node in Nodes)
        {
            if (node.State == NodeState.Start)
            {
                return node;
            }
        }
        return null;
    }
    
    public Node GetExitNode()
    {
        foreach (var node in Nodes)
        {
            if (node.State == NodeState.Exit)
            {
                return node;
            }
        }
        return null;
    }

    public bool RulesSatisfied(List<Node> solutionNodes,
        List<Edge> SolutionEdges,
        int[] touchSpotIDs,
        int[] touchSpotCount,
        int[] typeAs,
        int[] typeBs)
    {
        // All four checks are evaluated before they are combined, so every offender list is
        // refreshed even when an earlier rule already fails.
        var dotRuleEdges = DotRuleEdgesWrongs(SolutionEdges);
        var dotRuleNodes = DotRuleNodesWrongs(solutionNodes);
        var spotTouch = SpotTouchRuleWrongs(SolutionEdges, touchSpotIDs, touchSpotCount);
        var spotAB = SpotABRuleWrongs(SolutionEdges, typeAs, typeBs);

        return dotRuleEdges && dotRuleNodes && spotTouch && spotAB;
    }
    
    private bool SpotABRuleWrongs(List<Edge> solutionEdges, int[] typeAs, int[] typeBs)
    {
        // The field must be set before the flood fill, because FindAllSpots reads it when deciding
        // whether a move between cells is blocked.
        this.solutionEdges = solutionEdges;
        allAreasIDs.Clear();
        CreateAllAreas();
        return CheckABWrongs(typeAs, typeBs);
    }

    private void CreateAllAreas()
    {
        var allOpenSpotsForSearch = new List<Spot>(Spots);
       
        // Every visited cell is removed from the open list, so the loop ends. If a root fails its
        // border check, it is dropped without adding an area.
        while (allOpenSpotsForSearch.Count > 0)
        {
            var oneArea = new List<int>();
            var root = allOpenSpotsForSearch[0];
           
            if(FindAllSpots(allOpenSpotsForSearch, oneArea, root))
                allAreasIDs.Add(oneArea);
        }
    }

    private bool FindAllSpots(List<Spot> allSpots, List<int> oneArea, Spot root)
    {
        // The cell is removed before the check so that a rejected cell is never searched again.
        // Recursive calls ignore the result, so a rejected neighbour is simply left out of the
        // area.
        allSpots.Remove(root);
            
        if (!root.BorderEdgeIssueIsOkay()) return false;
        
        oneArea.Add(root.ID);
        
        // The four guards skip neighbours that lie off the board. For example, with width 3, cell
        // 5 is in column 2 and has no right neighbour because 5%3 equals 2. A solution edge shared
        // with a neighbour blocks the move.
        if (root.ID >= Width)
        {
            var topSpot = Spots[root.ID - Width];
            if (!solutionEdges.Contains(root.TopEdge) && allSpots.Contains(topSpot))
            {
                FindAllSpots(allSpots, oneArea, topSpot);
            }
        }

        if (root.ID < Spots.Count - Width)
        {
            var bottomSpot = Spots[root.ID + Width];
            if (!solutionEdges.Contains(root.BottomEdge) && allSpots.Contains(bottomSpot))
            {
                FindAllSpots(allSpots,oneArea, bottomSpot);
            }
        }
        
        if (root.ID % Width != 0)
        {
            var leftSpot = Spots[root.ID - 1];
            if (!solutionEdges.Contains(root.LeftEdge) && allSpots.Contains(leftSpot))
            {
                FindAllSpots(allSpots,oneArea, leftSpot);
            }
        }
        
        if (root.ID % Width != Width-1)
        {
            var rightSpot = Spots[root.ID + 1];
            if (!solutionEdges.Contains(root.RightEdge) && allSpots.Contains(rightSpot))
            {
                FindAllSpots(allSpots, oneArea, rightSpot);
            }
        }

        return true;
    }
    
    private bool CheckABWrongs(int[] typeAs, int[] typeBs)
    {
        wrongAreas.Clear();
        foreach (var oneArea in allAreasIDs)
        {
            // An area is wrong if it holds at least one A ID and one B ID. For example, area
            // {0,1,3} with A {1} and B {3} is flagged.
            if (oneArea.Intersect(typeAs).Count() > 0 && oneArea.Intersect(typeBs).Count() > 0)
            {
                wrongAreas.Add(oneArea);
            }
        }

        return wrongAreas.Count() == 0;
    }

    public bool DotRuleEdgesWrongs(List<Edge> SolutionEdges)
    {
        missingEdges.Clear();
        // Every Marked edge must be part of the solution. Those left out become missingEdges.
        var markedEdges = Edges.Where(e => e.State == EdgeState.Marked);
        missingEdges = markedEdges.Except(SolutionEdges).ToList();
        return missingEdges.Count == 0;
    }
    
    public bool DotRuleNodesWrongs(List<Node> solutionNodes)
    {
        missingNodes.Clear();
        var markedNodes = Nodes.Where(n => n.State == NodeState.Marked);
        missingNodes = markedNodes.Except(solutionNodes).ToList();
        return missingNodes.Count == 0;
    }

 
    public bool SpotTouchRuleWrongs(List<Edge> SolutionEdges, int[] touchSpotIDs, int[] touchSpotCount)
    {
        wrongSpots.Clear();
        if(touchSpotCount.Length != touchSpotIDs.Length){
            throw new Exception("TouchSpotIds with wrong length");
        }
        
        for (int i = 0; i < touchSpotIDs.Length; i++)
        {
            var spotID = touchSpotIDs[i];
            var spotCount = touchSpotCount[i];
            var spot = GetSpotByID(spotID);

            // The arrays are parallel: the cell at touchSpotIDs[i] must have exactly
            // touchSpotCount[i] of its edges in the solution. If a cell needs 2 but the solution
            // uses 3, that cell is flagged.
            if (spot.Edges.Intersect(SolutionEdges).Count() != spotCount)
            {
                wrongSpots.Add(spot);
            }
        }

        return wrongSpots.Count==0;
    }
    
    /// <summary>
    /// Scans the whole grid for a matching ID. If none is found, it logs a message and returns
    /// null.
    /// </summary>
    private Spot GetSpotByID(int id)
    {
        for (int i = 0; i < Grid.GetLength(0); i++)
        {
            for (int j = 0; j < Grid.GetLength(1); j++)
            {
                if (id == Grid[i, j].ID)
                {
                    return Grid[i, j];
                }
            }
        }
        
        Debug.Log("Wrong spot id entered");
        return null;
    }
}
