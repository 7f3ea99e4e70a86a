/*
 * Gives the rest of the scene the player and the managers assigned in the inspector through
 * properties on the single instance. It also holds shared run state: whether the player is dead,
 * the player's live projectiles, and the sprites of the enemies killed and of the killer. Explode
 * is read from the globally selected character, so it follows whatever GlobalVars holds at the
 * time it is read.
 */
using System.Collections.Generic;
using UnityEngine;

// The scene's shared parts, reached through the single instance.
public class PublicVars : MonoBehaviour
{
    public static PublicVars instance;

    [SerializeField] Transform m_Player;
    [SerializeField] Aim m_PlayerAim;
    [SerializeField] PlayerHealth m_PlayerHealth;
    [SerializeField] PowerUps m_PowerUps;
    [SerializeField] DecalManager m_DecalManager;
    [SerializeField] MusicManager m_Music;
    [SerializeField] ProjectilePool m_ProjPool;
    [SerializeField] BulletSeqPreloader m_BulletSeqPreloader;
    /// <summary>
    /// Stored as a MonoBehaviour so any component can be assigned. The WaveManager property casts
    /// it with "as", which gives null if the component does not implement IWaveManager.
    /// </summary>
    [SerializeField] MonoBehaviour m_WaveManager;
    [SerializeField] ScoreManager m_Score;
    [SerializeField] EnemiesKilledDisplay m_EnemiesKilledDisplay;

    bool m_PlayerDead;
    List<Projectile> m_CurrentlyActivePlayerProjectiles = new List<Projectile>();

    public List<Sprite> m_KilledEnemySprites = new List<Sprite>();
    public Sprite m_KillerEnemySprite;

    public Transform Player { get { return m_Player; } }
    public Aim PlayerAim { get { return m_PlayerAim; } }
    public PlayerHealth PlayerHealth { get { return m_PlayerHealth; } }
    public PowerUps PowerUps { get { return m_PowerUps; } }
    public DecalManager DecalManager { get { return m_DecalManager; } }
    public MusicManager Music { get { return m_Music; } }
    public ProjectilePool ProjPool { get { return m_ProjPool; } }
    public BulletSeqPreloader BulletSeqPreloader { get { return m_BulletSeqPreloader; } }
    public IWaveManager WaveManager { get { return m_WaveManager as IWaveManager; } }
    public ScoreManager Score { get { return m_Score; } }
    public EnemiesKilledDisplay EnemiesKilledDisplay { get { return m_EnemiesKilledDisplay; } }
    public bool PlayerDead { get { return m_PlayerDead; } set { m_PlayerDead = value; } }
    public List<Projectile> CurrentlyActivePlayerProjectiles { get { return m_CurrentlyActivePlayerProjectiles; } }
    public bool Explode { get { return GlobalVars.instance.GetCharacter().Explode; } }

    void Awake()
    {
        // Unity's == treats an instance destroyed with an earlier scene as null, so the next
        // scene's object takes over. A second one in the same scene destroys itself.
        if (instance == null)
        {
            instance = this;
        }
        if (instance != this)
        {
            Destroy(gameObject);
        }
    }
}
