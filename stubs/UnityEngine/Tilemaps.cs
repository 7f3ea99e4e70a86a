/*
 * Stand-in for Unity's Tilemap: cells (Vector3Int) to tiles, cells of size 1 from the map's
 * transform, and FloodFill within the map's bounds (the box tiles were set in, as Unity keeps it).
 */
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Tilemaps
{
    public class TileBase : Object { }

    public class Tilemap : Behaviour
    {
        readonly Dictionary<Vector3Int, TileBase> m_Tiles = new Dictionary<Vector3Int, TileBase>();
        // The area tiles were set in: removing tiles doesn't shrink it.
        Vector3Int m_Min, m_Max;
        bool m_HasBounds;

        public Vector3Int origin { get { return m_Min; } }

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null)
            {
                m_Tiles.Remove(position);
                return;
            }
            m_Tiles[position] = tile;
            m_Min = m_HasBounds ? Vector3Int.Min(m_Min, position) : position;
            m_Max = m_HasBounds ? Vector3Int.Max(m_Max, position) : position;
            m_HasBounds = true;
        }

        public TileBase GetTile(Vector3Int position) { return m_Tiles.TryGetValue(position, out TileBase t) ? t : null; }
        public bool HasTile(Vector3Int position) { return m_Tiles.ContainsKey(position); }
        public void ClearAllTiles()
        {
            m_Tiles.Clear();
            m_HasBounds = false;
            m_Min = m_Max = new Vector3Int(0, 0, 0);
        }

        public void SwapTile(TileBase changeTile, TileBase newTile)
        {
            foreach (Vector3Int cell in m_Tiles.Where(p => p.Value == changeTile).Select(p => p.Key).ToList()) SetTile(cell, newTile);
        }

        public Vector3 GetCellCenterWorld(Vector3Int position)
        {
            return transform.position + new Vector3(position.x + 0.5f, position.y + 0.5f, position.z);
        }

        // Fills the 4-connected cells that hold the start cell's tile (or none) within the bounds.
        public void FloodFill(Vector3Int position, TileBase tile)
        {
            if (!m_HasBounds) return;
            Vector3Int min = m_Min, max = m_Max;
            TileBase target = GetTile(position);
            if (target == tile) return;
            var open = new Stack<Vector3Int>();
            open.Push(position);
            while (open.Count > 0)
            {
                Vector3Int c = open.Pop();
                if (c.x < min.x || c.y < min.y || c.x > max.x || c.y > max.y || GetTile(c) != target) continue;
                SetTile(c, tile);
                open.Push(new Vector3Int(c.x + 1, c.y, c.z));
                open.Push(new Vector3Int(c.x - 1, c.y, c.z));
                open.Push(new Vector3Int(c.x, c.y + 1, c.z));
                open.Push(new Vector3Int(c.x, c.y - 1, c.z));
            }
        }
    }
}
