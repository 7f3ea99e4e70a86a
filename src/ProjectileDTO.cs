/*
 * Inspector data giving read-only access to a player-projectile flag and the animator override
 * that Projectile.Initialize applies.
 */
using UnityEngine;

public class ProjectileDTO : MonoBehaviour
{
    [SerializeField] bool m_PlayerProjectile;
    [SerializeField] AnimatorOverrideController m_AnimatorOverride;

    #region Getters

    public bool PlayerProjectile { get { return m_PlayerProjectile; } }
    public AnimatorOverrideController AnimatorOverride { get { return m_AnimatorOverride; } }

    #endregion
}
