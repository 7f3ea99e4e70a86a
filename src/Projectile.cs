/*
 * Moves, collides and retires one bullet, with two lifecycles chosen by m_Type. Player bullets are
 * instantiated by ProjectileGun, pushed with AddForce, registered in
 * CurrentlyActivePlayerProjectiles in Start and destroyed by Despawn. Other types come from
 * ProjectilePool, which calls Init once after creating them. Each launch calls Fire, and Despawn
 * hands them back to the pool and deactivates them. OnTriggerEnter2D decides whether a contact
 * damages, overheats or is ignored, and ends most contacts with Despawn.
 */
using System.Collections.Generic;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public enum ProjTypes
    {
        player,
        selfAimReg,
        selfAimHeat,
        selfPropReg,
        selfPropHeat
    };

    [SerializeField]
    ProjTypes m_Type;

    [SerializeField]
    float m_Speed;

    Transform m_Player;
    bool m_Pools;
    bool m_HeatBullet;

    [SerializeField]
    float m_Damage;

    [SerializeField]
    float m_MaxDistance;

    [SerializeField]
    float m_UpwardsThrust;

    [SerializeField]
    float m_FallSpeed;

    [SerializeField]
    float m_Height;

    [SerializeField]
    bool m_Lob;

    [SerializeField]
    bool m_Penetrate;
    
    [SerializeField]
    bool m_Explode;
    [SerializeField]
    float m_ExplosionRadius;
    int m_PenetrateCount;

    [SerializeField]
    GameObject m_VisualObject;
    Vector3 m_VisualPosition;

    [SerializeField]
    GameObject m_KilledPlayerIndicator;
    [SerializeField]
    GameObject m_Explosion;
    [SerializeField]
    GameObject m_PeneExplosion;
    [SerializeField]
    GameObject m_Source;
    [SerializeField]
    bool m_PlayerBullet;
    [SerializeField]
    bool m_IgnoreOtherEnemies;


    [SerializeField]
    LayerMask m_EnemyLayers;
    [SerializeField]
    LayerMask m_InstaBlockLayers;

    Vector2 m_Direction;

    Vector3 m_SpawnPoint;

    float m_SqrMaxDistance;
    float m_SqrDistFromSpawnPoint;

    float m_Ratio;

    /// <summary>
    /// Set false after the first hit a player bullet passes through, so the PENNY power-up lets
    /// each bullet survive one damaging hit.
    /// </summary>
    bool m_CanPenetrate = true;

    float m_Radius;

    Sprite m_FirerSprite;

    //Generic
    Animator m_Anim;

    public TrailRenderer TrailR { get { return tr; } }

    
    TrailRenderer tr;


    // Start is called before the first frame update
    void Start()
    {
        // Start runs only on first activation, so for pooled bullets these values, m_SpawnPoint
        // included, are not refreshed on reuse.
        m_SqrMaxDistance = m_MaxDistance * m_MaxDistance;
        // Replaces the inspector value with the visual child's local height.
        m_Height = m_VisualObject.transform.localPosition.y;

        m_Radius = GetComponent<CircleCollider2D>().radius;
        m_Anim = m_VisualObject.GetComponent<Animator>();
        m_SpawnPoint = transform.position;

        if (m_Type == ProjTypes.player)
        {
            PublicVars.instance.CurrentlyActivePlayerProjectiles.Add(this);
        } else
        {
            m_Player = PublicVars.instance.Player;
        }
    }

    public void Initialize(ProjectileDTO projDTO, Vector3 position)
    {
        transform.position = position;

        m_VisualObject.GetComponent<Animator>().runtimeAnimatorController = projDTO.AnimatorOverride;
    }

    public void SetSourceObject(GameObject source)
    {
        m_Source = source;
        
    }

    void FixedUpdate()
    {
        

    }

    void OnTriggerEnter2D(Collider2D other)
    {

        bool despawn = true;
        // Any overlap with an insta-block layer ends the bullet before the hit object is
        // considered.
        if (Physics2D.OverlapCircle(transform.position, m_Radius, m_InstaBlockLayers))
        {
            Despawn(other);

        }
        else if (other.gameObject != m_Source && (!m_IgnoreOtherEnemies || other.tag == "Player"))
        {
            // Contacts with the firing object are skipped, and with m_IgnoreOtherEnemies only the
            // player counts; Ghost-tagged colliders neither stop the bullet nor take damage.
            if (other.tag != "Ghost")
            {

                // Heat bullets touching a collider parented to the player overheat its aim instead
                // of dealing damage, and still despawn.
                if ((m_Type == ProjTypes.selfAimHeat || m_Type == ProjTypes.selfPropHeat) && other.transform.parent == PublicVars.instance.Player)
                {
                    PublicVars.instance.PlayerAim.StartOverHeat();
                }
                else if (other.gameObject.GetComponent<Health>())
                {
                    // Only hits on the player pass the firer's sprite, which PlayerHealth keeps as
                    // the last attacker.
                    if (other.transform.parent == PublicVars.instance.Player)
                    {
                        other.gameObject.GetComponent<Health>().ChangeHealth(-m_Damage, m_Direction, m_FirerSprite);
                    }
                    else
                    {
                        other.gameObject.GetComponent<Health>().ChangeHealth(-m_Damage, m_Direction);
                    }

                    if (m_Type == ProjTypes.player && PublicVars.instance.PowerUps.PowerUpActive[PowerUps.Types.PENNY] && m_CanPenetrate)
                    {
                        m_CanPenetrate = false;
                        despawn = false;
                    }
                }
                //Basically if this bullet isn't going through them(like the Penetrate powerup), it will despawn here
                if (despawn)
                {
                    // Colliders without Health also end the bullet here.
                    Despawn(other);
                }
            }



        }
    }

    public void Despawn(Collider2D thingHit)
    {
        Instantiate(m_Explosion, m_VisualObject.transform.position, Quaternion.identity);

        // The blast damages every Health collider in the radius except the one already hit; if
        // that one is tagged EnemyShield, it is hit a second time.
        if (m_Type == ProjTypes.player && PublicVars.instance.Explode)
        {
            Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, m_ExplosionRadius);

            if (cols.Length > 0)
            {
                foreach (Collider2D col in cols)
                {
                    if (col != thingHit || col.tag == "EnemyShield")
                    {
                        if (col.gameObject.GetComponent<Health>())
                        {
                            col.gameObject.GetComponent<Health>().ChangeHealth(-m_Damage, col.transform.position - transform.position);
                            
                        }

                    }
                    

                }
            }
        }

        if (PublicVars.instance.CurrentlyActivePlayerProjectiles.Contains(this))
        {
            PublicVars.instance.CurrentlyActivePlayerProjectiles.Remove(this);
        }

        // Player bullets are destroyed; pooled types go back to ProjectilePool and are only
        // deactivated.
        if (m_Type == ProjTypes.player)
        {
            Destroy(gameObject);
        }
        else
        {
            PublicVars.instance.ProjPool.AddProj(m_Type, this);
            gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Same cleanup without the area blast; PlayerHealth uses it to clear player bullets when a
    /// bleed starts.
    /// </summary>
    public void Despawn()
    {
        Instantiate(m_Explosion, m_VisualObject.transform.position, Quaternion.identity);


        if (PublicVars.instance.CurrentlyActivePlayerProjectiles.Contains(this))
        {
            PublicVars.instance.CurrentlyActivePlayerProjectiles.Remove(this);
        }

        if (m_Type == ProjTypes.player)
        {

            Destroy(gameObject);

        } else
        {
            PublicVars.instance.ProjPool.AddProj(m_Type, this);
            gameObject.SetActive(false);
        }

    }

    public void AddForce(Vector2 direction)
    {

        GetComponent<Rigidbody2D>().AddForce(direction);

        // Kept as the damage direction for later hits; it carries the force's length, not a unit
        // vector.
        m_Direction = direction;


        float angle = Mathf.Atan2(direction.y, direction.x) / Mathf.PI * 180;

        // Maintain a positive value between 0-360.
        if (angle < 0)
        {
            // For direction (0, -1), Atan2 gives -90 degrees, stored as 270.
            angle += 360;
        }

        m_VisualObject.transform.rotation = Quaternion.Euler(0f, 0f, angle);
    }

    /// <summary>
    /// Must run before the first Fire, which needs tr and m_Player before Start has run on a newly
    /// created pooled bullet.
    /// </summary>
    public void Init()
    {
        tr = GetComponentInChildren<TrailRenderer>();
        m_VisualPosition = m_VisualObject.transform.localPosition;
        m_Player = PublicVars.instance.Player;
    }

    public void Fire(Sprite sprite)
    {
        // Clearing the trail stops a reused bullet from drawing a line from where it last
        // despawned.
        tr.Clear();
        m_FirerSprite = sprite;

        // Self-aimed types turn towards the player; self-propelled types keep the rotation the
        // caller set.
        if (m_Type == ProjTypes.selfAimReg || m_Type == ProjTypes.selfAimHeat)
        {
            float angle = Mathf.Atan2(m_Player.position.y - transform.position.y, m_Player.position.x - transform.position.x) * 180 / Mathf.PI;
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
        }
        //a pooled projectile keeps the velocity of its last flight
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        GetComponent<Rigidbody2D>().AddForce(transform.right * m_Speed);
        SetVisualPosition();
    }



    /// <summary>
    /// Places the visual child at the bullet's position plus the offset captured in Init.
    /// </summary>
    void SetVisualPosition()
    {
        m_VisualObject.transform.position = transform.position + m_VisualPosition;
    }




}
