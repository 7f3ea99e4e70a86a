/*
 * Holds an object's health and applies signed changes capped at the maximum. When health reaches
 * zero or less, it spawns blood splatters, death effects and a corpse, then destroys the object.
 * Each of the three implemented ChangeHealth overloads also spawns a hurt effect turned toward the
 * damage direction, and subclasses can change death through the virtual Die methods.
 */
using UnityEngine;

public class Health : MonoBehaviour
{
    [SerializeField] protected float        m_MaxHealth;
    [SerializeField] protected float        m_CurrentHealth;

    [SerializeField] GameObject             m_HurtSpawn;
    [SerializeField] int                    m_ScoreWorth;
    [SerializeField] float                  m_MultiplierWorth;

    [SerializeField] int                    m_MinSplatters;
    [SerializeField] int                    m_MaxSplatters;

    [SerializeField] LayerMask              m_Walls;

    [SerializeField] GameObject[]           m_DeathSpawns;
    [SerializeField] GameObject[]           m_PossibleBloodSplatters;
    [SerializeField] GameObject             m_Corpse;

    protected virtual void Start()
    {
        // Health starts full, overwriting any serialized current value.
        m_CurrentHealth = m_MaxHealth;
    }

    /// <summary>
    /// Negative differences damage and positive ones heal; a death here uses multiplier 1. The hurt
    /// effect is still spawned after a death, since Destroy only takes effect at the end of the
    /// frame.
    /// </summary>
    public virtual void ChangeHealth(float difference, Vector2 damageDirection)
    {
        m_CurrentHealth += difference;

        if (m_CurrentHealth > m_MaxHealth)
        {
            m_CurrentHealth = m_MaxHealth;
        }

        if (m_CurrentHealth <= 0f)
        {
            Die(damageDirection, 1, 10);
        }

        float angle = Mathf.Atan2(damageDirection.y, damageDirection.x) * Mathf.Rad2Deg;
        // Atan2 gives the direction's angle from the +x axis, and subtracting 90 degrees points
        // the spawned object's up axis along the damage direction.
        Instantiate(m_HurtSpawn, transform.position, Quaternion.Euler(0f, 0f, angle - 90f));
    }
    public virtual void ChangeHealth(float difference, Vector2 damageDirection, Sprite attackerSprite)
    {

    }
    public void ChangeHealth(float difference, Vector2 damageDirection, int multiplier)
    {
        m_CurrentHealth += difference;

        if (m_CurrentHealth > m_MaxHealth)
        {
            m_CurrentHealth = m_MaxHealth;
        }

        if (m_CurrentHealth <= 0f)
        {
            Die(damageDirection, multiplier, 10);
        }

        float angle = Mathf.Atan2(damageDirection.y, damageDirection.x) * Mathf.Rad2Deg;
        Instantiate(m_HurtSpawn, transform.position, Quaternion.Euler(0f, 0f, angle - 90f));
    }

    public void ChangeHealth(float difference, Vector2 damageDirection, int multiplier, int mutliKill)
    {
        m_CurrentHealth += difference;

        if (m_CurrentHealth > m_MaxHealth)
        {
            m_CurrentHealth = m_MaxHealth;
        }

        if (m_CurrentHealth <= 0f)
        {
            Die(damageDirection, multiplier, mutliKill);
        }

        float angle = Mathf.Atan2(damageDirection.y, damageDirection.x) * Mathf.Rad2Deg;
        Instantiate(m_HurtSpawn, transform.position, Quaternion.Euler(0f, 0f, angle - 90f));
    }

    protected void ActualDeath(Vector2 damageDirection, int multiplier, int mutliKill)
    {
        float angle = Mathf.Atan2(damageDirection.y, damageDirection.x) * Mathf.Rad2Deg;

        // Integer Random.Range excludes its upper bound, so the +1 makes m_MaxSplatters reachable.
        int splatters = Random.Range(m_MinSplatters, m_MaxSplatters + 1);
        int placedSplatters = 0;

        // Each multiplier pass repeats the splatter scatter and every death spawn, so a multiplier
        // of 3 spawns each death prefab three times; the corpse below is spawned once.
        for (int j = 0; j < multiplier; j++)
        {
            for (int i = 0; i < splatters; i++)
            {
                float length = Random.Range(0f, 2f);

                // Each splatter lands a random 0 to 2 units along the damage direction. It is
                // dropped if a wall lies along the way or if a half-unit box at that spot overlaps
                // a wall.
                if (!Physics2D.Raycast(transform.position, damageDirection, length, m_Walls))
                {
                    Vector3 blockPosition = transform.position + (Vector3)damageDirection.normalized * length;

                    if (!Physics2D.OverlapBox(blockPosition, Vector2.one * 0.5f, 0f, m_Walls))
                    {
                        Instantiate(m_PossibleBloodSplatters[Random.Range(0, m_PossibleBloodSplatters.Length)], blockPosition, Quaternion.Euler(0f, 0f, angle - 90f));
                        placedSplatters++;
                    }
                }
            }

            // placedSplatters is not reset between passes, so this fallback at the object's own
            // position fires in each pass only while no splatter has been placed yet.
            if (placedSplatters == 0 && m_PossibleBloodSplatters.Length > 0)
            {
                Instantiate(m_PossibleBloodSplatters[Random.Range(0, m_PossibleBloodSplatters.Length)], transform.position, Quaternion.Euler(0f, 0f, angle - 90f));
            }

            foreach (GameObject deathSpawn in m_DeathSpawns)
            {
                Instantiate(deathSpawn, transform.position + Vector3.down * 0.5f, Quaternion.Euler(0f, 0f, angle - 90f));
            }
        }

        Instantiate(m_Corpse, transform.position + Vector3.down * 0.25f, Quaternion.identity);

        Destroy(gameObject);
    }

    /// <summary>
    /// This is the override point for subclasses; the base runs the full death.
    /// </summary>
    protected virtual void Die(Vector2 damageDirection, int multiplier, int mutliKill)
    {
        ActualDeath(damageDirection, multiplier, mutliKill);
    }

    public virtual void Die(Vector2 damageDirection, int multiplier, int mutliKill, bool reset)
    {
        ActualDeath(damageDirection, multiplier, mutliKill);
    }
}
