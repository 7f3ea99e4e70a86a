/*
 * When the player comes near, adds bleed time to the player and then destroys itself. If the boss
 * dash power-up is active, it first hits every other object with Health within radius 5 for -1000.
 * ExtTrigger lets other code fire the same effect directly.
 */
using UnityEngine;

public class BloodBag : TriggerWhenPlayerNear
{
    protected override void Start()
    {
        base.Start();
        transform.rotation = Quaternion.identity;
    }

    protected override void Triggered()
    {
        base.Triggered();
        PublicVars.instance.PlayerHealth.ChangeBleedTime(1f);

        if (PublicVars.instance.PowerUps.PowerUpActive[PowerUps.Types.BOSS_DASH])
        {
            Collider2D[] dashHits = Physics2D.OverlapCircleAll(transform.position, 5f);
            if (dashHits.Length > 0)
            {
                foreach (var col in dashHits)
                {
                    // Skips the bag itself and any collider parented to the player. The hit
                    // direction points from the bag toward the victim.
                    if (col.gameObject != gameObject && col.gameObject.GetComponent<Health>() && col.transform.parent != PublicVars.instance.Player)
                    {
                        col.gameObject.GetComponent<Health>().ChangeHealth(-1000f, col.transform.position - transform.position);
                    }
                }
            }
        }

        Destroy(gameObject);
    }

    public void ExtTrigger() {
        Triggered();
    }
}
