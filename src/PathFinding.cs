/*
 * Finds a grid route with A* and hands back only its first step. Path runs FindPath, which
 * searches the AStarGrid nodes using Manhattan costs. When the target node comes off the open
 * list, GetFinalPath walks the Parent links back, stores the whole route on the grid's FinalPath
 * and sets m_ImmediateTarget, which Path then returns. G, H and Parent values live on the grid's
 * nodes, so they carry over from one search to the next.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathFinding : MonoBehaviour
{
    public static PathFinding instance;

    public AStarGrid m_Grid;

    [SerializeField] Transform StartPosition;

    [SerializeField] Transform EndPosition;

    Vector3 m_ImmediateTarget;

    void Awake()
    {
        // The first instance becomes the shared one; any later instance destroys its own
        // GameObject.
        if(instance == null) { instance = this; }
        if(instance != this) { Destroy(gameObject); }

        m_Grid = GetComponent<AStarGrid>();
    }

    void Start() { }

    void Update() { }

    public Vector3 Path(Vector3 startPos, Vector3 endPos)
    {
        FindPath(startPos, endPos);
        // If the target node is never reached, this is whatever value an earlier search left.
        return m_ImmediateTarget;
    }

    void FindPath(Vector3 startPos, Vector3 endPos)
    {
        Node startNode = m_Grid.NodeFromWorldPosistion(startPos);
        Node targetNode = m_Grid.NodeFromWorldPosistion(endPos);

        List<Node> openList = new List<Node>();
        HashSet<Node> closedList = new HashSet<Node>();

        openList.Add(startNode);

        while (openList.Count > 0)
        {
            Node node = openList[0];

            // The open list is scanned linearly for the lowest F cost, and ties go to the lower H
            // cost, which is the node nearer the target.
            for (int i = 1; i < openList.Count; i++)
            {
                if (openList[i].FCost < node.FCost || openList[i].FCost == node.FCost && openList[i].HCost < node.HCost)
                {
                    node = openList[i];
                }
            }

            openList.Remove(node);
            closedList.Add(node);

            if (node == targetNode)
            {
                GetFinalPath(startNode, targetNode);
            }

            foreach (Node neighborNode in m_Grid.GetNeighboringNodes(node))
            {
                if (neighborNode.IsWall || closedList.Contains(neighborNode))
                {
                    continue;
                }

                int MoveCost = node.GCost + GetManhattenDistance(node, neighborNode);

                // A neighbour is rewritten when this route reaches it more cheaply than before, or
                // when it is not open yet and its stored costs may be left over from an earlier
                // search.
                if (MoveCost < neighborNode.GCost || !openList.Contains(neighborNode))
                {
                    neighborNode.GCost = MoveCost;
                    neighborNode.HCost = GetManhattenDistance(neighborNode, targetNode);
                    neighborNode.Parent = node;

                    if (!openList.Contains(neighborNode)) { openList.Add(neighborNode); }
                }
            }
        }
    }

    void GetFinalPath(Node startNode, Node endNode)
    {
        List<Node> FinalPath = new List<Node>();
        Node CurrentNode = endNode;

        // Walks Parent links from the end back to the start, leaving the start out; reversing puts
        // the first step at index 0. If start and end are the same node, the list is empty and the
        // end position is used instead.
        while (CurrentNode != startNode)
        {
            FinalPath.Add(CurrentNode);
            CurrentNode = CurrentNode.Parent;
        }

        FinalPath.Reverse();

        m_Grid.FinalPath = FinalPath;

        m_ImmediateTarget = FinalPath.Count > 0 ? FinalPath[0].Position : endNode.Position;
    }

    int GetManhattenDistance(Node nodeA, Node nodeB)
    {
        // Example: nodes at (2,3) and (5,1) give 3 + 2 = 5.
        int x = Mathf.Abs(nodeA.GridX - nodeB.GridX);
        int Y = Mathf.Abs(nodeA.GridY - nodeB.GridY);

        return x + Y;
    }
}
