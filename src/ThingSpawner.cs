using UnityEngine;

// This script is used to spawn one of a list, and to spawn the entire list.

public class ThingSpawner : MonoBehaviour
{
    // these are the game objects that we are going to spawn

    [SerializeField] private GameObject[] m_SpawnOneOf;
    [SerializeField] private GameObject[] m_SpawnAllOf;

    // this is the amount of times that we are going to want to repeat the spawnings, this is because we want a constant onslaught of enemies to the player
    [SerializeField] private int m_Repeat;
    // this is going to be the time we want between loops of spawning
    [SerializeField] private float m_PostInitInterval;

    [SerializeField] private float m_Delay;
    private float m_StartTime;
    [SerializeField] private int m_SpawnCredits;

    private float m_SpawnTimeRandomizer;

    private SpriteRenderer sr;

    public int Repeat
    {
        get
        {
            return m_Repeat;
        }
    }

    public int SpawnCredits
    {
        get
        {
            return m_SpawnCredits;
        }
    }

    // the spawner stays hidden for a random time of up to two seconds before it appears
    void Start()
    {
        m_StartTime = Time.time;
        m_SpawnTimeRandomizer = Random.value * 2;
        sr = GetComponent<SpriteRenderer>();
        sr.enabled = false;
    }

    void Update()
    {
        if (sr.enabled == false)
        {
            if(Time.time > m_StartTime + m_SpawnTimeRandomizer)
            {
                // showing the spawner once the random time has passed
                sr.enabled = true;
                m_StartTime = m_StartTime + m_SpawnTimeRandomizer;
            }
        }
        else if (Time.time > m_StartTime + m_Delay)
        {
            // spawn one random object from the first list and every object from the second
            int rand = Random.Range(0, m_SpawnOneOf.Length);
            Instantiate(m_SpawnOneOf[rand], transform.position, Quaternion.identity);
            for (int i = 0; i < m_SpawnAllOf.Length; i++)
            {
                Instantiate(m_SpawnAllOf[i], transform.position, Quaternion.identity);
            }

            if (m_Repeat <= 0)
            {
                // no repeats left, so the spawner removes itself
                Destroy(this.gameObject);
            }
            else
            {
                // otherwise wait the interval and spawn again
                m_Delay = m_PostInitInterval;
                m_Repeat = m_Repeat - 1;
                m_StartTime = Time.time;
            }
        }
    }
}
