/*
 * Holds one grid cell: fixed grid indices, world position and wall flag set at construction, plus
 * path and flow values that other code writes.
 */
using UnityEngine;

public class Node
{
    public int GridX, GridY;
    private bool m_IsWall;
    private Vector3 m_Position;

    //public stuff for flow fields
    public Node Parent;
    public int GCost;
    public int HCost;
    public int FlowDistance;
    public Vector2 FlowVector;

    public Node(bool isWall, Vector3 pos, int gridX, int gridY)
    {
        m_IsWall = isWall;
        m_Position = pos;
        GridX = gridX;
        GridY = gridY;
    }

    //getters
    public bool IsWall
    {
        get
        {
            return m_IsWall;
        }
    }
    public Vector3 Position
    {
        get
        {
            return m_Position;
        }
    }
    /// <summary>
    /// Sum of GCost and HCost, recomputed on each read.
    /// </summary>
    public int FCost
    {
        get
        {
            return GCost + HCost;
        }
    }
}
