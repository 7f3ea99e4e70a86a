/*
 * Builds a cave-like level on tilemaps from Perlin noise. Setting m_Generate or pressing G makes
 * Update call GenerateLevel, and GenerateGrid then fills m_BoolGrid, where true marks a wall.
 * SetTiles paints the walls, flood-fills the open space reachable from the centre, checks its
 * size, fills unreachable holes, adds shadow tiles and swaps in the final tile. A failed check
 * reruns GenerateLevel from inside SetTiles, so retries nest until one succeeds or ten seconds
 * pass. On success it may add props, flag the next generator and initialise SeaManager.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class PerlinNoiseLevelGen : MonoBehaviour
{

    [SerializeField] bool m_Generate;
    [SerializeField] bool m_FillHoles;
    [SerializeField] PerlinNoiseLevelGen m_NextMapToGenerate;
    [SerializeField] FillMapWithProps m_Props;

    [SerializeField] int m_Width;
    [SerializeField] int m_Height;
    [SerializeField] int m_BorderX;
    [SerializeField] int m_BorderY;

    bool[,] m_BoolGrid;

    [SerializeField] Vector2Int m_BottomRightCorner;

    enum ThresholdTypes { above, below, between, outside }
    [SerializeField] ThresholdTypes m_ThresholdType;

    [SerializeField] float m_Threshold;
    [SerializeField] float m_Threshold2;

    [SerializeField] float m_ScaleX;
    [SerializeField] float m_ScaleY;

    [SerializeField] bool m_UseSeed;
    [SerializeField][Range(0, 9999999)] int m_Seed;

    float m_ActualSeed;
    float m_OriginX;
    float m_OriginY;

    [SerializeField] int m_MinimumFloorArea;

    [SerializeField] Tilemap m_Map;
    [SerializeField] Tilemap m_MapCutout;
    [SerializeField] Tilemap m_MapWallSide;
    [SerializeField] TileBase m_TempTile;
    [SerializeField] TileBase m_FinalTile;
    [SerializeField] TileBase m_ShadowTile;
    [SerializeField] TileBase m_FloodTile;

    float m_DebugLevelGenTime;
    float m_FullLevelGenTime;
    void Start()
    {
        // Keeps m_Threshold as the lower bound and m_Threshold2 as the upper one, which the
        // between and outside modes rely on.
        if(m_Threshold > m_Threshold2)
        {
            float Swap = m_Threshold;
            m_Threshold = m_Threshold2;
            m_Threshold2 = Swap;
        }
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.G) || m_Generate)
        {
            // The flag is cleared so the request runs once. The start time taken here is what the
            // ten-second retry timeout in SetTiles measures.
            m_Generate = false;
            m_FullLevelGenTime = Time.realtimeSinceStartup;
            GenerateLevel();
        }
    }

    void GenerateLevel()
    {
        m_DebugLevelGenTime = Time.realtimeSinceStartup;

        print(".");
        print("Started Generating Level");

        // Both maps are cleared so tiles from a previous attempt do not survive into a retry.
        m_Map.ClearAllTiles();
        m_MapWallSide.ClearAllTiles();

        GenerateGrid();
        SetTiles();
    }

    void GenerateGrid()
    {
        //Start filling the grid by being filled with floor
        m_BoolGrid = new bool[m_Width, m_Height];
        for (int x = 0; x < m_Width; x++)
        {
            for (int y = 0; y < m_Height; y++)
            {
                m_BoolGrid[x, y] = true;
            }
        }

        //Decide what method of generation this is going to use, based off of settings
        m_ActualSeed = m_UseSeed ? m_Seed : Mathf.Round(Random.Range(0f, 9999999f));

        m_Seed = (int)m_ActualSeed;
        m_OriginX = m_ActualSeed / 1000.0f;
        m_OriginY = m_ActualSeed / 1000.0f;

        //Generating walls based off of the perlin noise and threshold set minus the borders!
        for (int x = m_BorderX; x < m_Width - m_BorderX; x++)
        {
            for (int y = m_BorderY; y < m_Height - m_BorderY; y++)
            {

                switch (m_ThresholdType)
                {
                    case ThresholdTypes.above:
                        m_BoolGrid[x, y] = Mathf.PerlinNoise(m_OriginX + (m_ScaleX * x), m_OriginY + (m_ScaleY * y)) > m_Threshold;
                        break;
                    case ThresholdTypes.below:
                        m_BoolGrid[x, y] = Mathf.PerlinNoise(m_OriginX + (m_ScaleX * x), m_OriginY + (m_ScaleY * y)) < m_Threshold;
                        break;
                    case ThresholdTypes.outside:
                        m_BoolGrid[x, y] = Mathf.PerlinNoise(m_OriginX + (m_ScaleX * x), m_OriginY + (m_ScaleY * y)) > m_Threshold2 || Mathf.PerlinNoise(m_OriginX + (m_ScaleX * x), m_OriginY + (m_ScaleY * y)) < m_Threshold;
                        break;
                    case ThresholdTypes.between:
                        m_BoolGrid[x, y] = Mathf.PerlinNoise(m_OriginX + (m_ScaleX * x), m_OriginY + (m_ScaleY * y)) > m_Threshold && Mathf.PerlinNoise(m_OriginX + (m_ScaleX * x), m_OriginY + (m_ScaleY * y)) < m_Threshold2;
                        break;
                    default:
                        break;
                }
            }
        }
    }
    void SetTiles()
    {
        //Retry timeout
        if(Time.realtimeSinceStartup - m_FullLevelGenTime > 10)
        {
            print("Took too long to generate level");
            return;
        }

        //If the Center tile has a mismatch, regenerate the level
        if (m_BoolGrid[(m_Width / 2), (m_Height / 2)])
        {
            print("Failed due to middle tile mismatch at: " + (Time.realtimeSinceStartup - m_DebugLevelGenTime));

            if (!m_UseSeed) { GenerateLevel(); }
            else { Debug.LogError("Seed does not have a space in the middle with these settings!"); }
            return;
        }

        //Place temp tiles wherever the grid holds a wall
        for (int x = 0; x < m_Width; x++)
        {
            for (int y = 0; y < m_Height; y++)
            {
                if (m_BoolGrid[x, y])
                {
                    // Walls are placed offset by m_BottomRightCorner, and open cells stay empty.
                    m_Map.SetTile(new Vector3Int(x + m_BottomRightCorner.x, y + m_BottomRightCorner.y, 0), m_TempTile);
                }
            }
        }

        print("Finished setting temp tiles at: " + (Time.realtimeSinceStartup - m_DebugLevelGenTime));

        //Turn the flooded area into floor tiles
        m_Map.FloodFill(new Vector3Int((m_Width / 2) + m_BottomRightCorner.x, (m_Height / 2) + m_BottomRightCorner.y, 0), m_FloodTile);

        print("Finished flood filling at: " + (Time.realtimeSinceStartup - m_DebugLevelGenTime));

        //Count the floor area to make sure it has a butt load of floors
        int FloorCount = 0;
        for (int x = 0; x < m_Width; x++)
        {
            for (int y = 0; y < m_Height; y++)
            {
                if (m_Map.GetTile(new Vector3Int(x + m_BottomRightCorner.x, y + m_BottomRightCorner.y, 0)) == m_FloodTile) { FloorCount++; }
            }
        }

        print("Finished count floor area at: " + (Time.realtimeSinceStartup - m_DebugLevelGenTime));

        // A level fails only when its floor is below both m_MinimumFloorArea and a quarter of the
        // grid. On a 100 by 100 grid with a minimum of 3000, 2000 floor cells fail, while 2600
        // pass because they reach the quarter of 2500.
        if (FloorCount < m_MinimumFloorArea && FloorCount < (m_Width * m_Height) / 4)
        {
            print("Failed due to insufficient floor area at: " + (Time.realtimeSinceStartup - m_DebugLevelGenTime));

            if (!m_UseSeed) { GenerateLevel(); }
            else { Debug.LogError("Seed does not contain enough floor area with these settings!"); }
            return;
        }

        if (m_FillHoles)
        {
            //If the level does have a large room, but minor holes, fill them
            for (int x = 0; x < m_Width; x++)
            {
                for (int y = 0; y < m_Height; y++)
                {
                    // Any cell still empty here could not be reached from the centre, so filling
                    // it with the temporary wall tile closes that pocket.
                    if (!m_Map.HasTile(new Vector3Int(x + m_BottomRightCorner.x, y + m_BottomRightCorner.y, 0)))
                    {
                        m_Map.FloodFill(new Vector3Int(x + m_BottomRightCorner.x, y + m_BottomRightCorner.y, 0), m_TempTile);
                    }
                }
            }
        }

        print("Finished filling left over holes at: " + (Time.realtimeSinceStartup - m_DebugLevelGenTime));

        for(int x = 0; x < m_Width; x++)
        {
            // Rows stop one short of the top because each flood cell looks at the cell above it. A
            // flood cell under a wall gets a shadow on the wall-side map, and every non-flood cell
            // in these rows gets one too. Flood cells are then erased from the main map, which
            // leaves the open floor empty.
            for (int y = 0; y < m_Height - 1; y++)
            {
                if(m_Map.GetTile(new Vector3Int(x + m_BottomRightCorner.x, y + m_BottomRightCorner.y, 0)) == m_FloodTile)
                {
                    if (m_ShadowTile && m_Map.GetTile(new Vector3Int(x + m_BottomRightCorner.x, y + m_BottomRightCorner.y + 1, 0)) == m_TempTile)
                    {
                        m_MapWallSide.SetTile(new Vector3Int(x + m_BottomRightCorner.x, y + m_BottomRightCorner.y, 0), m_ShadowTile);
                    }
                    m_Map.SetTile(new Vector3Int(x + m_BottomRightCorner.x, y + m_BottomRightCorner.y, 0), null);
                }
                else if (m_ShadowTile) { m_MapWallSide.SetTile(new Vector3Int(x + m_BottomRightCorner.x, y + m_BottomRightCorner.y, 0), m_ShadowTile); }
            }
        }

        print("Finished deleting flood tiles at: " + (Time.realtimeSinceStartup - m_DebugLevelGenTime));

        print("Final version completed at: " + (Time.realtimeSinceStartup - m_DebugLevelGenTime));

        // The swap comes after the shadow pass, because that pass finds walls by comparing against
        // m_TempTile.
        m_Map.SwapTile(m_TempTile, m_FinalTile);

        print("Full level creation took: " + (Time.realtimeSinceStartup - m_FullLevelGenTime));

        if (m_MapCutout)
        {
            // The cutout map is shown only during this scan, and any cell that holds a tile on it
            // is erased from the main map.
            m_MapCutout.gameObject.SetActive(true);

            for (int x = 0; x < m_Width; x++)
            {
                for (int y = 0; y < m_Height; y++)
                {
                    if (m_MapCutout.GetTile(new Vector3Int(x + m_BottomRightCorner.x, y + m_BottomRightCorner.y, 0))) { m_Map.SetTile(new Vector3Int(x + m_BottomRightCorner.x, y + m_BottomRightCorner.y, 0), null); }
                }
            }

            m_MapCutout.gameObject.SetActive(false);
        }

        if (m_Props)
        {
            m_Props.Populate(new Vector2Int(m_Width, m_Height), m_Map);
        }
        // The next generator only has its flag set here; it builds on its own next Update.
        if (m_NextMapToGenerate) { m_NextMapToGenerate.Generate(); }

        // Runs after every successful generation of this map, and each chained generator calls it
        // again after its own.
        SeaManager.instance.Initialize();
    }

    public void Generate()
    {
        m_Generate = true;
    }
}
