/*
 * Runs an enemy's shooting cycle as a timed state machine. While pursuing, it checks line of sight
 * to the player at a fixed interval. A clear line switches the Pursue component off and starts a
 * windup. It then fires the weapon's bullet count at the player one by one, cools down, and
 * pursues again for a while before sight checks can start another burst. Each state's timer holds
 * the Time.time at which that state was entered.
 */
using UnityEngine;

public class IntervalShoot : MonoBehaviour
{
    enum ShootingStates { pursue, windup, shooting, cooldown, pursueNoShoot }
    [SerializeField] ShootingStates         m_State;

    [SerializeField] float                  m_Windup;
    [SerializeField] float                  m_BulletInterval;
    [SerializeField] float                  m_Cooldown;
    [SerializeField] float                  m_CanShootAgain;
    float                                   m_Timer;
    int                                     m_BulletIndex;

    [SerializeField] float                  m_CheckForPlayerInterval;
    float                                   m_LastChecked;
    float                                   m_CheckOffset;

    [SerializeField] LayerMask              m_BlocksSight;

    Weapon                                  m_Weapon;
    Pursue                                  m_Pursue;
    [SerializeField] Animator               anim;

    private void Start()
    {
        m_Weapon = GetComponent<Weapon>();
        m_Pursue = GetComponent<Pursue>();
        // A random offset per instance spreads the sight checks of many shooters across different
        // frames.
        m_CheckOffset = Random.Range(0f, m_CheckForPlayerInterval);
        m_State = ShootingStates.pursue;
    }

    void Update()
    {
        // m_LastChecked advances by whole intervals rather than jumping to the current time, and
        // it starts at zero, so an instance that begins late checks every frame until it catches
        // up. For example, starting at 30 seconds with a 0.5 second interval gives about 60
        // back-to-back checks.
        if (Time.time + m_CheckOffset > m_LastChecked + m_CheckForPlayerInterval)
        {
            m_LastChecked += m_CheckForPlayerInterval;

            // A sight check can start a burst only from the pursue state, so windup, shooting,
            // cooldown and pursueNoShoot are never cut short by it.
            if (m_State == ShootingStates.pursue)
            {
                if (!Physics2D.Linecast(transform.position, PublicVars.instance.Player.position, m_BlocksSight))
                {
                    // Player in line of sight, start shooter state cycle.
                    m_State = ShootingStates.windup;
                    m_Timer = Time.time;
                    m_Pursue.Active = false;
                    anim.SetTrigger("Windup");
                }
            }
        }

        switch (m_State)
        {
            case ShootingStates.pursue:
                break;

            case ShootingStates.windup:
                if (Time.time > m_Timer + m_Windup)
                {
                    m_State = ShootingStates.shooting;
                    m_Timer = Time.time;
                    m_BulletIndex = 0;
                    anim.SetTrigger("Idle");
                    anim.SetFloat("Magnitude", 1f);
                }
                break;

            // One bullet fires per elapsed interval, aimed at the player's current position. After
            // the last bullet, one more interval passes before cooldown; with 3 bullets and a 0.2
            // second interval, shots go at 0.2, 0.4 and 0.6, and cooldown starts at 0.8.
            case ShootingStates.shooting:
                if (Time.time > m_Timer + m_BulletInterval)
                {
                    if (m_BulletIndex < m_Weapon.BulletCount())
                    {
                        m_Weapon.Fire(PublicVars.instance.Player.position - transform.position, gameObject);
                        m_Timer = Time.time;
                        m_BulletIndex++;
                    }
                    else
                    {
                        m_State = ShootingStates.cooldown;
                        m_Timer = Time.time;
                    }

                    anim.SetTrigger("Idle");
                    anim.SetFloat("Magnitude", 1f);
                }
                break;

            // Pursuit resumes here, but sight checks are ignored until pursueNoShoot has waited
            // m_CanShootAgain.
            case ShootingStates.cooldown:
                if (Time.time > m_Timer + m_Cooldown)
                {
                    m_State = ShootingStates.pursueNoShoot;
                    m_Timer = Time.time;
                    m_Pursue.Active = true;
                    anim.SetTrigger("Run");
                }
                break;

            case ShootingStates.pursueNoShoot:
                if (Time.time > m_Timer + m_CanShootAgain)
                {
                    m_State = ShootingStates.pursue;
                    m_Timer = Time.time;
                }
                break;
        }
    }
}
