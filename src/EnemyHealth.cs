/*
 * Adds enemy death handling to Health: the kill record, popups, score, heat refund, wave
 * bookkeeping, and for bosses an area blast and a notice to the player's health. Both Die
 * overloads check and set m_Dead, so a given enemy is handled once. The three-argument Die is the
 * full path with popups. The four-argument one skips popups and the kill record, and refunds heat
 * only when reset is true. Both end by destroying m_Container.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyHealth : Health
{
    [SerializeField]
    float m_FrenzyScale;
    [SerializeField]
    GameObject m_Container;
    [SerializeField]
    bool m_DoesntStopBleed;
    [SerializeField]
    Image m_HealthBar;
    /// <summary>
    /// An enemy counts as a boss exactly when a health bar is assigned.
    /// </summary>
    public bool IsBoss { get { return m_HealthBar != null; } }
    [SerializeField]
    float m_ScoreValue;
    float m_SpawnTime;
    bool m_Dead;
    [SerializeField]
    Sprite m_Sprite;

    protected override void Start()
    {
        base.Start();
        m_SpawnTime = Time.time;

        // Falls back to the first child SpriteRenderer's sprite, so the kill record has an image.
        if(m_Sprite == null)
            m_Sprite = GetComponentInChildren<SpriteRenderer>().sprite;
    }

    private void Update()
    {
        if (m_HealthBar)
        {
            // The fill is the health fraction, e.g. 25 of 100 gives 0.25.
            m_HealthBar.fillAmount = m_CurrentHealth / m_MaxHealth;
        }
    }

    void BlowUp()
    {
    }

    protected override void Die(Vector2 damageDirection, int multiplier, int mutliKill)
    {
        if (!m_Dead)
        {
            // Set first, so any later Die call on this enemy does nothing.
            m_Dead = true;
            PublicVars.instance.m_KilledEnemySprites.Add(m_Sprite);

            if (PublicVars.instance.PlayerAim.Statue)
                PublicVars.instance.PowerUps.IncrementPopupCounter(PowerUps.Types.STATUE, transform.position + (Vector3.down * 2f));

            PublicVars.instance.PlayerAim.EnemyDied();
            // A kill within 0.375 seconds of Start adds the quick-draw popup.
            if (Time.time < m_SpawnTime + 0.375f)
            {
                PublicVars.instance.PowerUps.IncrementPopupCounter(PowerUps.Types.QUICK_DRAW, transform.position + (Vector3.up * 2f));
            }
            // base.Die runs before WaveManager.EnemyDied, so the Health death logic finishes
            // before the wave's live count drops.
            base.Die(damageDirection, multiplier, mutliKill);
            PublicVars.instance.WaveManager.EnemyDied();
            PublicVars.instance.PlayerAim.RefundHeat(m_FrenzyScale);
            if (!m_DoesntStopBleed)
                PublicVars.instance.PlayerHealth.OutOfDanger();
            PublicVars.instance.Score.AddScore(m_ScoreValue, transform.position);

            //set up some murder now
            if (m_HealthBar)
            {
                // A boss death deals 1000 damage to every other Health within radius 5, skipping
                // children of the player, directed away from the boss.
                Collider2D[] deathCircle = Physics2D.OverlapCircleAll(transform.position, 5f);
                if (deathCircle.Length > 0)
                {
                    foreach (Collider2D hit in deathCircle)
                    {
                        if (hit.gameObject != gameObject && hit.gameObject.GetComponent<Health>() && hit.transform.parent != PublicVars.instance.Player)
                        {
                            hit.gameObject.GetComponent<Health>().ChangeHealth(-1f * 1000f, hit.transform.position - transform.position);
                        }
                    }
                }
                PublicVars.instance.PlayerHealth.BossDied();
            }
            Destroy(m_Container);
        }
    }

    /// <summary>
    /// A death path without popups or the kill record; the heat refund and bleed stop happen only
    /// when reset is true.
    /// </summary>
    public override void Die(Vector2 damageDirection, int multiplier, int mutliKill, bool reset)
    {
        if (!m_Dead)
        {
            m_Dead = true;
            base.Die(damageDirection, multiplier, mutliKill);
            PublicVars.instance.WaveManager.EnemyDied();
            if (reset)
            {
                PublicVars.instance.PlayerAim.RefundHeat(m_FrenzyScale);
                if (!m_DoesntStopBleed)
                    PublicVars.instance.PlayerHealth.OutOfDanger();
            }
            PublicVars.instance.Score.AddScore(m_ScoreValue, transform.position);

            //set up some murder now
            if (m_HealthBar)
            {
                // Here the blast radius is only 0.05, and children of the player are not excluded.
                Collider2D[] deathCircle = Physics2D.OverlapCircleAll(transform.position, 0.05f);
                if (deathCircle.Length > 0)
                {
                    foreach (Collider2D hit in deathCircle)
                    {
                        if (hit.gameObject != gameObject && hit.gameObject.GetComponent<Health>())
                        {
                            hit.gameObject.GetComponent<Health>().ChangeHealth(-1f * 1000f, hit.transform.position - transform.position);
                        }
                    }
                }
                PublicVars.instance.PlayerHealth.BossDied();
            }
            Destroy(m_Container);
        }
    }
}
