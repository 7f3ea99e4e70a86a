/*
 * Runs an endless mode. It picks a random arena layout, then spawns credit-priced enemy groups on
 * a jittered timer, bosses on a shrinking timer, and a filler enemy near the player whenever the
 * live-enemy count drops to zero. Update drives three timers, and MakeListOfEnemies builds each
 * batch by spending credits on randomly picked spawners. The credit budget and the per-spawner cap
 * grow when a timer elapses or the score passes a threshold. m_LiveEnemies rises on every spawn
 * and by each spawner's Repeat count, and falls in EnemyDied.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EndlessWave : MonoBehaviour, IWaveManager
{
    [SerializeField]
    int m_SpawnCredits;
    [SerializeField]
    int m_SpawnCreditBuffer;
    [SerializeField]
    int m_MaxCreditPerSpawn;
    [SerializeField]
    float m_SpawnCreditIncreaseInterval;
    float m_SpawnCreditIncreaseTimer;
    [SerializeField]
    long m_SpawnCreditScoreThreshold;

    [SerializeField]
    ThingSpawner[] m_Spawners;
    [SerializeField]
    ThingSpawner m_FillerSpawner;

    [SerializeField]
    float m_FirstSpawnDelay;
    [SerializeField]
    float m_SpawnInterval;
    [SerializeField]
    float m_SpawnIntervalVariance;
    [SerializeField]
    float m_ActualSpawnInterval;
    [SerializeField]
    float m_TimeLastSpawned;

    [SerializeField]
    GameObject[] m_BossSpawners;
    [SerializeField]
    float m_FirstBossDelay;
    [SerializeField]
    float m_BossInterval;
    [SerializeField]
    float m_BossIntervalVariance;
    [SerializeField]
    float m_BossIntervalReduction;
    float m_ActualBossInterval;
    float m_TimeBossLastSpawned;

    [SerializeField]
    Vector2 m_BottomLeftCorner;
    [SerializeField]
    Vector2 m_TopRightCorner;
    [SerializeField]
    LayerMask m_BlocksSpawning;

    [SerializeField]
    GameObject[] m_PossibleLevels;
    [SerializeField]
    GameObject[] m_PossibleNeonLevels;

    float m_LevelStartTime;

	void Start ()
    {
        foreach (GameObject level in m_PossibleLevels)
        {
            level.SetActive(false);
        }
        // An "Empty" arena leaves every layout off; otherwise "Neon" set to "Nope" picks a normal
        // layout, and any other value picks a neon one.
        if(PlayerPrefs.GetString("Arena") == "Empty")
        {
            //an empty arena has no layout
        }
        else if(PlayerPrefs.GetString("Neon") == "Nope")
        {
            m_PossibleLevels[Random.Range(0, m_PossibleLevels.Length)].SetActive(true);
        }
        else
        {
            m_PossibleNeonLevels[Random.Range(0, m_PossibleNeonLevels.Length)].SetActive(true);
        }
        // With m_TimeLastSpawned left at 0, the first batch comes once Time.time passes the start
        // time plus m_FirstSpawnDelay; later intervals are plain durations.
        m_ActualSpawnInterval = Time.time + m_FirstSpawnDelay;
        m_ActualBossInterval = Time.time + m_FirstBossDelay;
        m_SpawnCreditIncreaseTimer = Time.time;
    }
	
	void Update ()
    {
		if(Time.time > m_TimeLastSpawned + m_ActualSpawnInterval)
        {
            m_TimeLastSpawned = Time.time;
            // The next gap is m_SpawnInterval plus or minus the variance, e.g. 4 ± 1 gives 3 to 5
            // seconds.
            m_ActualSpawnInterval = m_SpawnInterval + Random.Range(-m_SpawnIntervalVariance, m_SpawnIntervalVariance);
            SpawnEnemyList(MakeListOfEnemies());
        }
        if(Time.time > m_TimeBossLastSpawned + m_ActualBossInterval)
        {
            m_TimeBossLastSpawned = Time.time;
            // This uses the boss interval before the next line shrinks it; with a reduction of
            // 0.9, gaps go 20, 18, 16.2 plus variance.
            m_ActualBossInterval = m_BossInterval + Random.Range(0f, m_BossIntervalVariance);
            m_BossInterval *= m_BossIntervalReduction;
            SpawnEnemy(m_BossSpawners[Random.Range(0, m_BossSpawners.Length)], true);
        }
        // Either the timer elapsing or the score passing the threshold raises both the credit
        // budget and the per-spawner cap by one.
        if(Time.time > m_SpawnCreditIncreaseTimer + m_SpawnCreditIncreaseInterval || (long)PublicVars.instance.Score.Score > m_SpawnCreditScoreThreshold)
        {
            m_SpawnCreditIncreaseTimer = Time.time;
            // The integer division runs first: 1000 becomes 1400, then 1960; any threshold below 5
            // becomes 0.
            m_SpawnCreditScoreThreshold = (m_SpawnCreditScoreThreshold / 5) * 7;
            m_MaxCreditPerSpawn++;
            m_SpawnCredits++;
        }
    }

    void SpawnEnemy(GameObject enemy, bool boss)
    {
        if (boss)
        {
            // Bosses appear at the world origin, with no overlap check.
            Instantiate(enemy, Vector3.zero, Quaternion.identity);
            m_LiveEnemies++;
            return;
        }

        Vector2 randomSpot = new Vector2(Random.Range(m_BottomLeftCorner.x, m_TopRightCorner.x), Random.Range(m_BottomLeftCorner.y, m_TopRightCorner.y));
        // Picks a random point in the spawn rectangle and retries recursively until a 1x1 box
        // there touches no blocking layer.
        Collider2D touching = Physics2D.OverlapBox(randomSpot, Vector2.one, 0, m_BlocksSpawning);
        
        if (touching)
        {
            SpawnEnemy(enemy, boss);
        }
        else
        {
            Instantiate(enemy, randomSpot, Quaternion.identity);
            m_LiveEnemies++;
        }
    }

    void SpawnEnemyList(List<GameObject> enemies)
    {
        foreach(GameObject enemy in enemies)
        {
            SpawnEnemy(enemy, false);
        }
    }

    List<GameObject> MakeListOfEnemies()
    {
        int creditsSpent = 0;
        int currentInt;
        List<GameObject> enemiesToSpawn = new List<GameObject>();
        float timeStarted = Time.realtimeSinceStartup;
        // Spends credits until within the buffer of the budget; e.g. with 10 credits and a buffer
        // of 2, it stops once 8 or more are spent, never above 10. The five-second real-time limit
        // ends the loop if nothing affordable is ever picked.
        while (creditsSpent < m_SpawnCredits - m_SpawnCreditBuffer && Time.realtimeSinceStartup < timeStarted + 5f)
        {
            currentInt = Random.Range(0, m_Spawners.Length);
            if (m_Spawners[currentInt].SpawnCredits <= m_MaxCreditPerSpawn && creditsSpent + m_Spawners[currentInt].SpawnCredits <= m_SpawnCredits)
            {
                creditsSpent += m_Spawners[currentInt].SpawnCredits;
                enemiesToSpawn.Add(m_Spawners[currentInt].gameObject);
                // The spawner's Repeat is added here, on top of the one that SpawnEnemy adds when
                // it instantiates the spawner.
                m_LiveEnemies += m_Spawners[currentInt].Repeat;
            }
        }
        return enemiesToSpawn;
    }

    [SerializeField]
    int m_LiveEnemies;
    public void EnemyDied()
    {
        m_LiveEnemies--;
        // Hitting exactly zero spawns one filler, which itself counts as live.
        if(m_LiveEnemies == 0)
        {
            SpawnFillerEnemy();
        }
    }

    void SpawnFillerEnemy()
    {
        // Places the filler within 5 units of the player on each axis, retrying until the spot is
        // clear.
        Vector2 randomSpotAbsolute = (Vector2)PublicVars.instance.Player.position + new Vector2(Random.Range(-5f, 5f), Random.Range(-5f, 5f));
        Collider2D touching = Physics2D.OverlapBox(randomSpotAbsolute, Vector2.one, 0, m_BlocksSpawning);

        if (touching)
        {
            SpawnFillerEnemy();
        }
        else
        {
            Instantiate(m_FillerSpawner, randomSpotAbsolute, Quaternion.identity);
            m_LiveEnemies++;
        }
    }
}
