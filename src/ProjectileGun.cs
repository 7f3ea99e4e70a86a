/*
 * Weapon that launches Projectile objects from origin. Player-type guns instantiate a new bullet
 * and push it with force. Enemy-type guns take one from ProjectilePool, aim it and call Fire with
 * the gun's sprite. The indexed and frenzied overloads always instantiate.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProjectileGun : Weapon
{

    //VARIABLES
	
    [SerializeField]
    Projectile.ProjTypes m_Type;

    

    [SerializeField]
    GameObject[] projectiles;
  
	[SerializeField]
	GameObject m_FrenziedProjectile;
	[SerializeField]
	float force;

    Sprite m_FirerSprite;


    public GameObject FrenziedProjectile { set { m_FrenziedProjectile = value; } }

    void Start()
    {
        // First child sprite, passed to pooled bullets so that a player hit records it as the
        // attacker.
        m_FirerSprite = GetComponentInChildren<SpriteRenderer>().sprite;
    }

    public override void Fire(Vector2 direction, GameObject source)
    {
        

        base.Fire(direction, source);
        if (m_Type == Projectile.ProjTypes.player)
        {
            GameObject bullet = Instantiate(projectiles[0], origin.position, Quaternion.identity);

            Projectile projectile = bullet.GetComponent<Projectile>();
            projectile.AddForce(direction.normalized * force);
            // Lets the bullet ignore contacts with its shooter.
            projectile.SetSourceObject(source);
        } else
        {
            
            Projectile proj = PublicVars.instance.ProjPool.GetProj(m_Type);
            proj.SetSourceObject(source);
            proj.transform.position = origin.position;
            // Rotation sets the travel direction because Projectile.Fire pushes along
            // transform.right; self-aimed bullets replace it.
            float angle = Mathf.Atan2(direction.y, direction.x) / Mathf.PI * 180;

            // Maintain a positive value between 0-360.
            if (angle < 0)
            {
                angle += 360;
            }
            proj.transform.rotation = Quaternion.Euler(0f, 0f, angle);

            proj.Fire(m_FirerSprite);
        }

    }

    

    /// <summary>
    /// index must be below BulletCount.
    /// </summary>
    public override void Fire(Vector2 direction, GameObject source, int index)
    {
        base.Fire(direction, source);
        GameObject bullet = Instantiate(projectiles[index], origin.position, Quaternion.identity);

        Projectile projectile = bullet.GetComponent<Projectile>();
        projectile.AddForce(direction.normalized * force);
        projectile.SetSourceObject(source);
    }

	public override void Fire(Vector2 direction, GameObject source, bool frenzied)
	{
        base.Fire(direction, source, frenzied);
        
        // Uses the prefab assigned through FrenziedProjectile.
        GameObject bullet = Instantiate(m_FrenziedProjectile, origin.position, Quaternion.identity);

        Projectile projectile = bullet.GetComponent<Projectile>();
        projectile.AddForce(direction.normalized * force);
        projectile.SetSourceObject(source);
    }

//How many bullet types are available to be fired.
public override int BulletCount()
    {
        return projectiles.Length;
    }

}
