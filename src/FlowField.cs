using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AStarGrid))]
public class FlowField : MonoBehaviour {

    private AStarGrid m_Grid;

    [SerializeField]
    private Transform m_Target;

    [SerializeField]
    private float m_TickRate;
    private float m_LastTick;

	void Start () {
        m_Grid = GetComponent<AStarGrid>();
	}

    private void Update()
    {
        if (Time.time > m_LastTick + m_TickRate)
        {
            m_LastTick += m_TickRate;
            Tick();
        }
    }

    //starts a new generation of flow field code
    private void Tick()
    {
        GenerateField(m_Target.position);

        m_Grid.CalculateFlowVectors();
    }

    public void GenerateField(Vector3 target)
    {
        //the target node. it's the part of the grid closest to the target
        Node targetNode = m_Grid.NodeFromWorldPosistion(target);

        //the list of nodes that will have their flow distances calculated this iteration
        List<Node> nextCell = new List<Node>();

        //the list of nodes that we're checking this iteration
        List<Node> cell = new List<Node>();

        //stores nodes we're done with
        HashSet<Node> done = new HashSet<Node>();

        //start with iteration 0
        cell.Add(targetNode);
        int flowDistance = 0;

        //set target flow distance
        targetNode.FlowDistance = 0;

        //while there's nodes to check
        while (cell.Count > 0)
        {
            //set all the next cell's flow distances to flowDistance + 1
            foreach (Node node in cell)
            {
                //get all the neighbors and put the ones we do not have/do not have in the future into next cell
                foreach (Node neighbor in m_Grid.GetNeighboringNodes(node))
                {
                    if (!neighbor.IsWall && (!done.Contains(neighbor) && !nextCell.Contains(neighbor)))
                    {
                        neighbor.FlowDistance = flowDistance + 1;
                        nextCell.Add(neighbor);
                    }
                }

                //put the node into the done set
                done.Add(node);
            }

            //copy the next queue's values into the cell queue
            cell = new List<Node>(nextCell);

            //clear the next queue
            nextCell.Clear();

            //increment flow distance
            flowDistance++;
        }
    }
}
