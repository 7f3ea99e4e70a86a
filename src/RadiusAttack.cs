using UnityEngine;

public class RadiusAttack : MonoBehaviour
{
    // This is an enum in order to be able to change the behaviour of sorts of our enemy.
    // Where in the attack phase is the enemy currently in
    private enum AttackStates { windup, cooldown, pursue }
    private AttackStates m_State;

    // This is to determine whether or not you want the enemy to die when attacking and exploding
    [SerializeField] private bool m_DieWhenAttacking;

    // This trigger distance is how close the player has to get before the enemy starts winding up its attack.
    [SerializeField] private float m_TriggerDistance;
    private float m_SqrTrigDist;

    // whereas the damage radius is the area in which the player takes damage when the attack goes off.
    [SerializeField] private float m_DamageRadius;
    private float m_SqrDamDist;
    
    // here are the variables that are within the actual combat of the enemy. The windup is the time between triggering and the attack going off,
    // which gives the player time to react, and the cooldown is the time after the attack before the enemy pursues again.
    [SerializeField] private float m_Windup, m_Cooldown;

    // the timer keeps track of when the current state started
    private float m_Timer;

    // The attack centre and trigger centre are the points the damage radius and trigger distance are measured from.
    [SerializeField] private Transform m_AttackCentre, m_TriggerCentre;

    [SerializeField] private GameObject m_AttackVisual;

    // here is just a field in order to assign the player as a target object within the game
    private Transform m_Target;

    private Pursue m_Pursue;
    private SequencedBulletFirer m_SBF;
    private bool m_SequencedBullets;

    // we define an animator in which we can run animations for our RadiusAttack through.
    [SerializeField] private Animator anim;
    [SerializeField] private Sprite m_FirerSprite;

    void Start()
    {

        // squaring the trigger distance so it can be compared against the square magnitude of the distance to the player
        m_SqrTrigDist = m_TriggerDistance * m_TriggerDistance;

        // Here we're setting the same thing up for the damage radius of the attack
        m_SqrDamDist = m_DamageRadius * m_DamageRadius;


        if (m_FirerSprite == null)
        {
            // if no sprite was assigned, we take the sprite from the spriterenderer in the children of the enemy
            m_FirerSprite = gameObject.GetComponentInChildren<SpriteRenderer>().sprite;
        }

        // setting up a target for the enemy to pursue
        m_Target = PublicVars.instance.Player;

        m_Pursue = GetComponent<Pursue>();

        if (GetComponent<SequencedBulletFirer>())
        {
            // we're getting the sequenced bullet firer to fire along with the attack
            m_SBF = GetComponent<SequencedBulletFirer>();
            m_SequencedBullets = true;
        }

        // the enemy starts by pursuing
        m_State = AttackStates.pursue;
    }

    // Here we will update the attack states and the animations that go with them
    void Update()
    {
        switch (m_State)
        {
            case AttackStates.windup:
                if (Time.time > m_Timer + m_Windup)
                {
                    // if the player is still within the damage radius at the end of the windup,
                    if ((m_AttackCentre.position - m_Target.position).sqrMagnitude < m_SqrDamDist)
                    {
                        // deal damage to the player
                        PublicVars.instance.PlayerHealth.ChangeHealth(-1f, m_Target.position - m_AttackCentre.position, m_FirerSprite);
                    }
                    // if the enemy has a sequenced bullet firer, fire it as well
                    if (m_SequencedBullets)
                    {
                        m_SBF.TriggerFire();
                    }

                    // switch states of the enemy to that of a cooldown
                    m_State = AttackStates.cooldown;
                    anim.SetTrigger("Idle");
                    anim.SetFloat("Magnitude", 1f);
                    m_Timer = Time.time;

                    if (m_DieWhenAttacking)
                    {
                        // lets get rid of the enemy after its done its attack
                        GetComponent<EnemyHealth>().Die(Vector2.up, 1, 10, false);
                    }
                }
                break;
            case AttackStates.cooldown:
                if (Time.time > m_Timer + m_Cooldown)
                {
                    // by enabling this variable, we enable the enemy to pursue the player again once the cooldown is over
                    m_Pursue.Active = true;
                    m_State = AttackStates.pursue;
                    anim.SetTrigger("Run");
                    m_Timer = Time.time;
                }
                break;
            case AttackStates.pursue:
                // if the player is within the trigger distance of the trigger centre
                if ((m_TriggerCentre.position - m_Target.position).sqrMagnitude < m_SqrTrigDist)
                {
                    // then the enemy stops and winds up its attack
                    m_Pursue.Active = false;
                    m_State = AttackStates.windup;
                    anim.SetTrigger("Windup");
                    m_Timer = Time.time;
                }
                break;
            default:
                break;
        }
    }
}
