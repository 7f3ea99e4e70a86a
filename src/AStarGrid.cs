using System.Collections.Generic;
using UnityEngine;


public class AStarGrid : MonoBehaviour {

    [SerializeField]
    private Transform m_StartPosition;
    [SerializeField]
    private LayerMask m_WallMask;
    [SerializeField]
    private Vector2 m_GridSize;
    [SerializeField]
    private float m_NodeRadius;
    [SerializeField]
    private float m_Distance;
    [SerializeField]
    private GameObject indicator;
    private Node[,] m_Grid;
    public List<Node> FinalPath;

    private float m_NodeDiameter;
    private int m_GridSizeX, m_GridSizeY;

    private Vector2 m_GridSnappedPosition;

    [SerializeField]
    private float m_TickRate;
    private float m_Timer;

    void Start()
    {
        m_NodeDiameter = m_NodeRadius * 2;
        m_GridSizeX = Mathf.RoundToInt(m_GridSize.x / m_NodeDiameter);
        m_GridSizeY = Mathf.RoundToInt(m_GridSize.y / m_NodeDiameter);
        CreateGrid();
    }

    public void CreateGrid()
    {
        m_GridSnappedPosition = transform.position;
        m_Grid = new Node[m_GridSizeX, m_GridSizeY];

        for(int y = 0; y < m_GridSizeY; y++)
        {
            for (int x = 0; x < m_GridSizeX; x++)
            {
                Vector3 pos = (Vector3)m_GridSnappedPosition + new Vector3(x * m_NodeDiameter + m_NodeRadius, y * m_NodeDiameter + m_NodeRadius);
                //is the node a wall?
                bool isWall = false;
                if (Physics2D.OverlapCircle(pos, m_NodeRadius / 2, m_WallMask))
                {
                    isWall = true;
                }

                //create node
                m_Grid[x, y] = new Node(isWall, pos, x, y);
            }
        }
    }

    //draws grid in editor, and if game is playing, all walls and the path from the start to target
    void OnDrawGizmos()
    {
        //draws grid
        Gizmos.DrawWireCube(transform.position + new Vector3(m_GridSize.x / 2, m_GridSize.y / 2), new Vector3(m_GridSize.x, m_GridSize.y, 1));

        //draws stuff if m_Grid is not null
        if (m_Grid != null)
        {
            //draw all the stuff in m_Grid
            foreach(Node n in m_Grid)
            {
                if (n.IsWall)
                {
                    Gizmos.color = Color.white;
                }
                else
                {
                    Gizmos.color = Color.yellow;
                }

                //if the node is part of the final path then draw it in red instead
                if (FinalPath != null)
                {
                    if(FinalPath.Contains(n))
                    {
                        Gizmos.color = Color.red;
                    }
                }

                Gizmos.DrawCube(n.Position, Vector3.one * m_NodeDiameter);
            }
        }
    }

    //returns true if the node exists, or if a node in that position could possibly exist
    public bool NodeExistsAtPos(Vector3 pos)
    {
        float percentX = (pos.x - m_GridSnappedPosition.x) / m_GridSize.x;
        float percentY = (pos.y - m_GridSnappedPosition.y) / m_GridSize.y;

        if(percentX < 0 || percentX > 1)
        {
            return false;
        }
        if (percentY < 0 || percentY > 1)
        {
            return false;
        }

        return true;
    }

    //returns the a node from the grid at the specified position. returns from grid if out of bounds (does not check walls)
	public Node NodeFromWorldPosistion(Vector3 pos)
    {
        //transform pos to a percent
        float percentX = (pos.x - m_GridSnappedPosition.x) / m_GridSize.x;
        float percentY = (pos.y - m_GridSnappedPosition.y) / m_GridSize.y;

        percentX = Mathf.Clamp01(percentX);
        percentY = Mathf.Clamp01(percentY);

        //position in m_Grid at which the position should be
        int x = Mathf.RoundToInt((m_GridSizeX - 1) * percentX);
        int y = Mathf.RoundToInt((m_GridSizeY - 1) * percentY);

        //return regular position
        if (!m_Grid[x, y].IsWall)
        {
            indicator.transform.position = m_Grid[x, y].Position;
            return m_Grid[x, y];
        }
        //if the position is a wall, we don't want the enemy to be on top of the wall
        else
        {
            //get all the neighbors of the clamped node we found, and for each one if it isn't a wall, use that instead
            List<Node> neighbors = GetNeighboringNodes(m_Grid[x, y]);
            foreach (Node n in neighbors)
            {
                if(!n.IsWall)
                {
                    indicator.transform.position = n.Position;
                    return n;
                }
            }
        }

        indicator.transform.position = m_Grid[x, y].Position;
        return m_Grid[x, y];
    }

    //return a list of all neighboring nodes
    public List<Node> GetNeighboringNodes(Node node)
    {
        List<Node> neightborNodes = new List<Node>();

        AddNodeToListIfInArrayRange(node.GridX + 1, node.GridY, ref neightborNodes);
        AddNodeToListIfInArrayRange(node.GridX - 1, node.GridY, ref neightborNodes);
        AddNodeToListIfInArrayRange(node.GridX, node.GridY + 1, ref neightborNodes);
        AddNodeToListIfInArrayRange(node.GridX, node.GridY - 1, ref neightborNodes);

        return neightborNodes;
    }

    //adds a node to the list if we're in the range of the array 
    public void AddNodeToListIfInArrayRange(int x, int y, ref List<Node> list)
    {
        if (x >= 0 && x < m_GridSizeX && y >= 0 && y < m_GridSizeY)
        {
            list.Add(m_Grid[x, y]);
        }
    }

    public void CalculateFlowVectors()
    {
        foreach (Node node in m_Grid)
        {
            if(!node.IsWall)
            {
                CalculateFlowVector(node);
            }
        }
    }

    //returns true if grid[x,y] exists and is not a wall
    public bool FreeNodeExists(int x, int y)
    {
        if (x >= 0 && x < m_GridSizeX && y >= 0 && y < m_GridSizeY)
        {
            return !m_Grid[x, y].IsWall;
        }

        return false;
    }

    //calculates and sets the given node's flow vector
    public void CalculateFlowVector(Node node)
    {
        //calculate x axel
        float xAxel = 0;
        //calculate y axel
        float yAxel = 0;

        float xNeg = 0;
        float xPos = 0;
        float yNeg = 0;
        float yPos = 0;

        //get flow distances. average 4-way average thingy, as well as to account for diagonals

        if (FreeNodeExists(node.GridX - 1, node.GridY))
        {
            xNeg += m_Grid[node.GridX - 1, node.GridY].FlowDistance;
        }
        //append distance and account for wall
        else
        {
            xNeg += node.FlowDistance;
            yAxel += 0.5f;
        }

        if (FreeNodeExists(node.GridX + 1, node.GridY))
        {
            xPos += m_Grid[node.GridX + 1, node.GridY].FlowDistance;
        }
        //append distance and account for wall
        else
        {
            xPos += node.FlowDistance;
            yAxel -= 0.5f;
        }

        //do the x axel calculations
        xAxel += (xNeg - xPos);

        //--------------------------------------
        //--------------------------------------

        if (FreeNodeExists(node.GridX, node.GridY + 1))
        {
            yPos += m_Grid[node.GridX, node.GridY + 1].FlowDistance;
        }
        //append distance and account for wall
        else
        {
            yPos += node.FlowDistance;
            xAxel += 0.5f;
        }

        if (FreeNodeExists(node.GridX, node.GridY - 1))
        {
            yNeg += m_Grid[node.GridX, node.GridY - 1].FlowDistance;
        }
        //append distance and account for wall
        else
        {
            yNeg += node.FlowDistance;
            xAxel -= 0.5f;
        }

        //do the y axel calculations
        yAxel += (yNeg - yPos);

        //set the node's flow vector
        node.FlowVector = new Vector2(xAxel, yAxel).normalized;
    }
}
