/*
 * Destroys the props of the previous fill and zeroes the sea manager's coin counts. It then walks
 * every cell of a size.x by size.y block starting at the map's origin and places props only in
 * cells with no tile.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

// Places random props on the floor of a generated map.
public class FillMapWithProps : MonoBehaviour
{
    [SerializeField] GameObject[] m_Props;
    [SerializeField] [Range(0, 1)] float m_Chance;

    List<GameObject> m_PlacedProps = new List<GameObject>();

    public void Populate(Vector2Int size, Tilemap map)
    {
        foreach (GameObject prop in m_PlacedProps)
        {
            Destroy(prop);
        }
        m_PlacedProps.Clear();
        SeaManager.instance.ResetCoins();

        for (int x = 0; x < size.x; x++)
        {
            for (int y = 0; y < size.y; y++)
            {
                Vector3Int cell = map.origin + new Vector3Int(x, y, 0);
                // Each empty cell is an independent draw, so with m_Chance 0.25 about a quarter of
                // the empty cells get a prop, and with 0 none do.
                if (!map.HasTile(cell) && Random.value < m_Chance)
                {
                    // The int overload of Random.Range excludes its upper bound, so the index runs
                    // from 0 to Length-1. m_Props must hold at least one prop once any cell is
                    // picked.
                    m_PlacedProps.Add(Instantiate(m_Props[Random.Range(0, m_Props.Length)], map.GetCellCenterWorld(cell), Quaternion.identity));
                }
            }
        }
    }
}
