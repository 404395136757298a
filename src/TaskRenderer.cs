/*
 * Builds one level's grid of nodes and edges from its public fields, draws each as a child
 * LineRenderer, and turns swipes into a line drawn from the start node. Start makes a Task,
 * applies the start, exit, marked and closed states, then attaches a NodeController to each node
 * and an EdgeController to each edge, indexed so that Move and Retract can recolour them. Update
 * reads the held pointer and turns each drag past the controller's threshold into one Move step.
 * The line lives in lineNodes and lineEdges, and reaching the exit asks the Task whether the rules
 * hold. The GameController, found by its tag, supplies the colours, circles, particles and skip
 * prompt.
 */
using System.Collections;
using System.Collections.Generic;
using Path_Away;
using UnityEngine;

public class TaskRenderer : MonoBehaviour
{
    // Node ids as Task numbers them: row by row from the top, width+1 to a row.
    public int width;
    public int height;
    /// <summary>
    /// These use the same node ids; Start only logs an exit node whose Exit state the Task refuses.
    /// </summary>
    public int startNode;
    public int exitNode;
    public int[] markedNodes = new int[0];
    // Edge ids as Edge.GetEdgeId gives them.
    public int[] markedEdges = new int[0];
    public int[] closedEdges = new int[0];
    /// <summary>
    /// These are passed unchanged to Task.RulesSatisfied when the line reaches the exit; Program
    /// pairs touchSpotIDs with touchSpotCount index by index.
    /// </summary>
    public int[] touchSpotIDs = new int[0];
    public int[] touchSpotCount = new int[0];
    public int[] typeAs = new int[0];
    public int[] typeBs = new int[0];

    /// <summary>
    /// This is the grid pitch in world units: the node in column c and row r is drawn from (2c,
    /// -2r) to (2c+1, -2r).
    /// </summary>
    private const float Spacing = 2f;

    /// <summary>
    /// Update ignores the pointer while this is false.
    /// </summary>
    public bool Playable { get; set; }

    private GameController gm;
    private Task task;
    /// <summary>
    /// Once this is set, Update takes no more input, and nothing in this class clears it, reset
    /// included.
    /// </summary>
    private bool solved;

    /// <summary>
    /// Indexed by node id, as Task.Nodes is.
    /// </summary>
    private NodeController[] nodeControllers;
    /// <summary>
    /// Keyed by Edge, so Move and Retract can find the renderer for the edge that FindEdge or
    /// lineEdges gives them.
    /// </summary>
    private Dictionary<Edge, EdgeController> edgeControllers = new Dictionary<Edge, EdgeController>();

    /// <summary>
    /// The line runs from the start node to its head. After Start, lineNodes always holds one more
    /// entry than lineEdges.
    /// </summary>
    private List<Node> lineNodes = new List<Node>();
    private List<Edge> lineEdges = new List<Edge>();

    /// <summary>
    /// swiping tells whether the pointer was already held in the last frame; swipeStart is where
    /// the current step's drag began.
    /// </summary>
    private bool swiping;
    private Vector3 swipeStart;

    void Start()
    {
        gm = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        task = new Task(width, height, gm.gridColor, gm.solutionColor, gm.backgroundColor);

        task.Nodes[startNode].SetState(NodeState.Start);
        if (!task.Nodes[exitNode].SetState(NodeState.Exit))
        {
            Debug.Log("Exit node " + exitNode + " is not on the border");
        }
        // Marked nodes take the marked colour here, so their renderers start with it and Retract
        // restores it later.
        foreach (int id in markedNodes)
        {
            task.Nodes[id].SetState(NodeState.Marked);
            task.Nodes[id].Color = gm.markedColor;
        }
        foreach (int id in markedEdges)
        {
            SetEdgeState(id, EdgeState.Marked, gm.markedColor);
        }
        foreach (int id in closedEdges)
        {
            SetEdgeState(id, EdgeState.Closed, gm.backgroundColor);
        }

        nodeControllers = new NodeController[task.Nodes.Length];
        foreach (Node node in task.Nodes)
        {
            LineRenderer line = AddChild("Node " + node.Id, node.Color);
            // With width 2, node 6 is in column 0 and row 2, so its segment runs from (0, -4) to
            // (1, -4).
            float x = node.Id % (width + 1) * Spacing;
            float y = -(node.Id / (width + 1)) * Spacing;
            line.SetPosition(0, new Vector3(x, y, 0));
            line.SetPosition(1, new Vector3(x + 1, y, 0));
            nodeControllers[node.Id] = line.gameObject.AddComponent<NodeController>();
            nodeControllers[node.Id].Node = node;
        }

        foreach (Edge edge in task.Edges)
        {
            LineRenderer line = AddChild("Edge " + edge.Id, edge.Color);
            EdgeController controller = line.gameObject.AddComponent<EdgeController>();
            controller.Edge = edge;
            // The edge's end points come from these node controllers' positions.
            controller.nodeController1 = nodeControllers[edge.Node1.Id];
            controller.nodeController2 = nodeControllers[edge.Node2.Id];
            Vector3 p1 = controller.GetNode1Positions();
            Vector3 p2 = controller.GetNode2Positions();
            // With IsSenkrecht set, the edge runs half a unit in from each node's position.
            // Otherwise it runs from p1 to 1 unit right of p2, which is the length of a node's
            // segment.
            if (edge.IsSenkrecht)
            {
                line.SetPosition(0, new Vector3(p1.x + 0.5f, p1.y, 0));
                line.SetPosition(1, new Vector3(p2.x + 0.5f, p2.y, 0));
            }
            else
            {
                line.SetPosition(0, p1);
                line.SetPosition(1, new Vector3(p2.x + 1, p2.y, 0));
            }
            edgeControllers[edge] = controller;
        }

        // The line starts as the start node alone, already drawn in the solution colour.
        lineNodes.Add(task.GetStartNode());
        SetColor(nodeControllers[startNode], gm.solutionColor);
        GrowCircles(false);

        EndLineRenderer endLine = AddChild("Exit", task.EndColor).gameObject.AddComponent<EndLineRenderer>();
        // An exit in the first or last column gets a horizontal end mark. With width 2, exit node
        // 2 is in column 2, which equals width, so its mark is horizontal.
        int exitColumn = exitNode % (width + 1);
        StartCoroutine(MarkExit(endLine, exitColumn == 0 || exitColumn == width));
    }

    void Update()
    {
        if (!Playable || solved)
        {
            return;
        }

        // Releasing the pointer ends the drag; the first held frame only records where the drag
        // began.
        if (!Input.GetMouseButton(0))
        {
            swiping = false;
        }
        else if (!swiping)
        {
            swipeStart = Input.mousePosition;
            swiping = true;
        }
        else if (Vector3.Distance(Input.mousePosition, swipeStart) > gm.SWIPE_THRESH)
        {
            float dx = Input.mousePosition.x - swipeStart.x;
            float dy = Input.mousePosition.y - swipeStart.y;
            // The longer axis wins; a drag as long across as down counts as vertical.
            if (Mathf.Abs(dx) > Mathf.Abs(dy))
            {
                Move(dx > 0 ? 1 : -1);
            }
            else
            {
                // The screen's y grows upwards, the node rows downwards.
                Move(dy > 0 ? -(width + 1) : width + 1);
            }
            // Restarting the drag here lets one long drag make several steps, one for each
            // threshold distance.
            swipeStart = Input.mousePosition;
        }
    }

    // Moves the line's head by step node ids, along an open edge; back onto the node before the
    // head, it retracts the last edge.
    void Move(int step)
    {
        Node head = lineNodes[lineNodes.Count - 1];
        int id = head.Id + step;
        // A step off the top or bottom row leaves the id range; with width 2, moving up from node
        // 1 gives -2.
        if (id < 0 || id >= task.Nodes.Length)
        {
            return;
        }

        Node next = task.Nodes[id];
        // Nodes that a step reaches across a row's end share no edge with the head.
        Edge edge = head.FindEdge(next);
        if (edge == null || edge.State == EdgeState.Closed)
        {
            return;
        }

        // This check comes before the Contains test below, because the node before the head is
        // itself in the line and would otherwise block every step back.
        if (lineNodes.Count > 1 && next == lineNodes[lineNodes.Count - 2])
        {
            Retract();
            return;
        }

        // The line never revisits a node, so it cannot cross itself.
        if (lineNodes.Contains(next))
        {
            return;
        }

        lineNodes.Add(next);
        lineEdges.Add(edge);
        SetColor(nodeControllers[next.Id], gm.solutionColor);
        SetColor(edgeControllers[edge], gm.solutionColor);

        // Reaching the exit does not end the line: when the rules fail, the player can still
        // retract and try another way.
        if (next.State == NodeState.Exit)
        {
            if (task.RulesSatisfied(lineNodes, lineEdges, touchSpotIDs, touchSpotCount, typeAs, typeBs))
            {
                SetSolved();
                Vector3 exit = nodeControllers[next.Id].GetNodePosition();
                gm.SetParticlesPosition(exit.x, exit.y);
            }
            else
            {
                gm.InformSkipOption();
            }
        }
    }

    /// <summary>
    /// Drops the head and the last edge and gives both their own colours back, marked or plain.
    /// Callers make sure lineEdges is not empty. Remove takes the first match, which is the last
    /// entry, because the line holds no duplicates.
    /// </summary>
    void Retract()
    {
        Node head = lineNodes[lineNodes.Count - 1];
        Edge edge = lineEdges[lineEdges.Count - 1];
        lineNodes.Remove(head);
        lineEdges.Remove(edge);
        SetColor(nodeControllers[head.Id], head.Color);
        SetColor(edgeControllers[edge], edge.Color);
    }

    void SetEdgeState(int id, EdgeState state, Color color)
    {
        // When no edge has the id, Find gives null and the next line throws a
        // NullReferenceException. In Program, 304 names edge 3-4.
        Edge edge = task.Edges.Find(e => e.Id == id);
        edge.SetState(state);
        edge.Color = color;
    }

    LineRenderer AddChild(string name, Color color)
    {
        GameObject child = new GameObject(name);
        // Parenting to the level lets transform.Find("Node " + id) locate each renderer, as
        // Program.Status does.
        child.transform.parent = transform;
        LineRenderer line = child.AddComponent<LineRenderer>();
        SetColor(line, color);
        return line;
    }

    /// <summary>
    /// Takes any component and colours the LineRenderer on its object, so node and edge controllers
    /// can be passed as they are.
    /// </summary>
    static void SetColor(Component controller, Color color)
    {
        LineRenderer line = controller.GetComponent<LineRenderer>();
        line.startColor = color;
        line.endColor = color;
    }

    // The start circles grow at the start node; pulse grows them further and back.
    void GrowCircles(bool pulse)
    {
        Vector3 start = nodeControllers[startNode].GetNodePosition();
        foreach (GameObject circleObject in new[] { gm.startCircle, gm.innerCircle })
        {
            CircleRenderer circle = circleObject.GetComponent<CircleRenderer>();
            StartCoroutine(circle.SetPoints(start.x, start.y, circle.actualWidth, pulse));
        }
    }

    // The end line finds its LineRenderer in its own Start, which runs before the next frame.
    IEnumerator MarkExit(EndLineRenderer endLine, bool horizontal)
    {
        yield return null;
        Vector3 exit = nodeControllers[exitNode].GetNodePosition();
        endLine.SetPoints(exit.x, exit.y, horizontal);
    }

    public bool Solved()
    {
        return solved;
    }

    public void SetSolved()
    {
        solved = true;
    }

    /// <summary>
    /// Retracts one edge at a time back to the start node, so every node and edge gets its own
    /// colour back, then pulses the circles. It leaves solved as it was.
    /// </summary>
    public void reset()
    {
        while (lineEdges.Count > 0)
        {
            Retract();
        }
        GrowCircles(true);
    }
}
