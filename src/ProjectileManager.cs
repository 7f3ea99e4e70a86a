/*
 * Singleton pool that hands out instances of one base projectile prefab, each set up from a
 * ProjectileDTO at a given position.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProjectileManager : MonoBehaviour
{
    #region Singleton
    public static ProjectileManager instance;

    void Awake()
    {
        // A later instance destroys its whole GameObject, keeping the first.
        if (instance == null)
        {
            instance = this;
        }
        if (instance != this)
        {
            Destroy(gameObject);
        }
    }
    #endregion

    List<Projectile> pooledProjectiles = new List<Projectile>();
    [SerializeField] GameObject mBaseProjectile;
    [SerializeField] int mStartingProjectileNumber;

    private void Start()
    {
        for (int i = 0; i < mStartingProjectileNumber; i++)
        {
            GameObject g = Instantiate(mBaseProjectile);
            pooledProjectiles.Add(g.GetComponent<Projectile>());
        }
    }

    public Projectile SpawnProjectile(ProjectileDTO projDTO, Vector3 pos)
    {
        // An empty pool grows by one, so a projectile is always returned.
        if (pooledProjectiles.Count == 0)
        {
            GameObject g = Instantiate(mBaseProjectile);
            pooledProjectiles.Add(g.GetComponent<Projectile>());
        }

        // Takes the first entry, initializes it and removes it from the pool.
        Projectile p = pooledProjectiles[0];
        p.Initialize(projDTO, pos);
        pooledProjectiles.Remove(p);
        return p;
    }

}
