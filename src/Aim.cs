/*
 * Runs the player's aiming, shooting, dash-teleport, ammo overheat and frenzy meter, all driven
 * from Update each frame. Update advances the frenzy drain, runs or starts the overheat cooldown,
 * recharges dash charges, switches input mode, fires any delayed second shot, then reads aim, fire
 * and dash input. Each shot spends ammo through UpdateAmmoIcons; reaching zero calls
 * StartOverHeat, which also empties dash charges until the cooldown refills both. A dash moves the
 * player, damages enemies along its path, refills ammo and triggers blood bags. Other components
 * feed it through RefundHeat, AddAmmo and EnemyDied, and read HeatSpeedReduction, Statue and
 * m_TeleportInvulnerable.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Aim : MonoBehaviour
{
    [SerializeField] GameObject crosshair;
    [SerializeField] float crosshairDistance;

    [SerializeField] float footColliderMinWidth;
    [SerializeField] float footColliderMaxWidth;

    [SerializeField] float m_FireInterval;
    [SerializeField] float m_BleedingFireInterval;
    [SerializeField] float m_FastInterval; //no longer in use
    /// <summary>
    /// Overwritten on every live frame, so an Inspector value does not last. It is also multiplied
    /// by m_FrenzyIntervalMult while frenzied, and again with STATUE active while standing still:
    /// for example, 0.2 with a multiplier of 0.5 gives 0.1, then 0.05.
    /// </summary>
    [SerializeField] float scaledInterval; //interval used by Update. changes depending on bleeding
    /// <summary>
    /// Replaced in Start by the selected character's value.
    /// </summary>
    [SerializeField] float m_FrenzyIntervalMult;
    /// <summary>
    /// Time of the last accepted trigger pull. A new shot needs Time.time to pass this plus
    /// scaledInterval.
    /// </summary>
    float m_LastFired;



    public float LastFired { get { return m_LastFired; } }


    Vector2 crosshairOffset;

    bool m_FireTriggerUp;
    /// <summary>
    /// Edge flag for the left trigger. It is cleared when a dash starts and set again only when the
    /// axis drops below 0.9, so a held trigger dashes once.
    /// </summary>
    bool m_TeleTriggerUp;
    [SerializeField] Transform m_GunPivot;

    [SerializeField] int m_MaxAmmo;
    /// <summary>
    /// Shots left before overheat. Refilled when the cooldown ends and on any dash that hits an
    /// enemy.
    /// </summary>
    int m_CurrentAmmo;
    [SerializeField]float m_TeleportDistance;
    [SerializeField]float m_TeleportDamageOvershoot;
    [SerializeField] float m_TeleportIFrameWindow;
    /// <summary>
    /// Time of the last successful dash. It starts at 0, so the player is also invulnerable for the
    /// first window after the game clock starts.
    /// </summary>
    float m_TeleportTime;
    public bool m_TeleportInvulnerable
    {
        get
        {
            // For example, with a window of 0.3 and a dash at t=10, this is true until t reaches
            // 10.3.
            return Time.time < m_TeleportTime + m_TeleportIFrameWindow;
        }
    }

    Vector3 m_TeleportOrigin;
    Vector3 m_TeleportDir;
    [SerializeField] LayerMask m_EnemyLayers;
    [SerializeField] LayerMask m_BloodBagLayers;
    [SerializeField] LayerMask m_WallLayers;

    [SerializeField] TeleportBlockedIcon m_TeleIcon;
    [SerializeField] int m_TeleportCharges;
    /// <summary>
    /// Dash charges available now, from 0 to m_TeleportCharges.
    /// </summary>
    int m_CurrentTeleCharges;
    [SerializeField] float m_TeleportRecharge;
    /// <summary>
    /// Restarted by every dash and every restored charge, so one charge comes back per full
    /// recharge period.
    /// </summary>
    float m_TeleRechargeStart;
    /// <summary>
    /// Indexed by charge number up to m_TeleportCharges, so it needs at least that many entries.
    /// m_TeleIconShakes and m_TeleIconNoises follow the same indexing, and ShakeAllTeleCharges also
    /// reads noise index 2.
    /// </summary>
    [SerializeField] GameObject[] m_TeleChargeIcons;
    [SerializeField] GUIShake[] m_TeleIconShakes;
    [SerializeField] AudioClip[] m_TeleIconNoises;
    [SerializeField] DashGhost[] m_DashGhosts;

    [SerializeField] AudioClip m_TeleportSFX;
    [SerializeField] float m_TeleportVolume;
    [SerializeField] AudioClip m_TeleportSquish;
    [SerializeField] float m_SquishVolume;
    [SerializeField] AudioClip m_TeleMultiBlip;
    [SerializeField] float m_MultiBlipVolume;

    [SerializeField] GameObject m_Weapon;
    ProjectileGun m_WeaponScript;



    Vector2 rightStickDir;
    Vector2 aimDir;
    Vector2 doubleAimDir; // aimDir second shot
    private float stickMagnitude = 0f;

    /// <summary>
    /// Time of the first QUICK_DRAW shot. The pending second shot fires once 0.075 s have passed.
    /// </summary>
    float doubleShotTimer;

    bool doubleShot;

    [SerializeField] Animator anim;

    [SerializeField] Text m_AmmoText;
    [SerializeField] Image m_WeaponOverHeatBar;
    [SerializeField] GameObject m_WeaponOverHeatBackground;
    [SerializeField] float m_CooldownTime;
    [SerializeField] float m_HeatRate;
    [SerializeField] AudioSource m_HeatAudio;
    [SerializeField] AnimationCurve m_HeatVolumeCurve;
    [SerializeField] AnimationCurve m_HeatCutoffCurve;
    float m_Heat;
    bool m_WeaponOverHeating;
    float m_OverHeatStart;
    /// <summary>
    /// Cooldown progress from 0 to 1. Also read by HeatSpeedReduction.
    /// </summary>
    float m_HeatRatio;
    [SerializeField] GameObject m_ExhaustedPopup;
    [SerializeField] float m_ExhaustedPopupInterval;

    public bool OverHeating { get { return m_WeaponOverHeating; } }

    [SerializeField] bool m_Frenzied;
    /// <summary>
    /// Meter from 0 to 1. RefundHeat fills it, and reaching 1 switches to the frenzied state. There
    /// it drains at m_FrenziedDropRate until 0.
    /// </summary>
    float m_FrenzyLevel;
    [SerializeField] float m_FrenzyGracePeriod;
    [SerializeField] float m_FrenzyDropRate;
    [SerializeField] float m_FrenziedDropRate;

    [SerializeField] float m_FrenzyBoostAmount;
    [SerializeField] float m_FrenziedBoostAmount;
    [SerializeField] Image m_FrenzyBar;
    [SerializeField] Image m_FrenziedBar;
    [SerializeField] GameObject m_FrenziedBG;
    [SerializeField] GUIShake m_FrenzyBarShake;
    [SerializeField] ParticleSystem[] m_FrenzyStartParticles;
    [SerializeField] AudioClip m_FrenzyStartSFX;

    /// <summary>
    /// Outside frenzy, the meter drains only after m_FrenzyGracePeriod seconds have passed since
    /// this time.
    /// </summary>
    float m_FrenzyLastIncreased;

    Gravity m_Gravity;
    PlayerHealth m_Health;
    [SerializeField] GameObject m_SpriteObject;
    SpriteRenderer sr;
    [SerializeField] InputType m_CurrentInput = InputType.mouse;

    /// <summary>
    /// Reset to 0 on any frame the player is not standing still, so Statue needs two kills without
    /// moving.
    /// </summary>
    int m_EnemiesKilledWhileStationary;

    public bool Statue { get { return m_EnemiesKilledWhileStationary >= 2; } }

    /// <summary>
    /// Counts dashes that hit enemies while fewer than 2 charges remain. Reset when the charges are
    /// full again.
    /// </summary>
    int m_DashKillsWithoutResting;

    enum InputType
    {
        xbox, mouse
    }

    private bool m_Neon;

    // Start is called before the first frame update
    void Start()
    {
        // The `as` cast gives null if the component is not a ProjectileGun, and the next line
        // would then throw.
        m_WeaponScript = m_Weapon.GetComponent<Weapon>() as ProjectileGun;
        m_Gravity = GetComponent<Gravity>();
        m_Health = GetComponentInChildren<PlayerHealth>();
        sr = m_SpriteObject.GetComponent<SpriteRenderer>();
        m_FrenzyIntervalMult = GlobalVars.instance.GetCharacter().m_FrenzyIntervalMult;
        m_WeaponScript.FrenziedProjectile = GlobalVars.instance.GetCharacter().m_FrenzyBullet;
        m_CurrentAmmo = m_MaxAmmo;
        scaledInterval = m_FireInterval;
        m_CurrentTeleCharges = m_TeleportCharges;

        // Neon mode is on only when the "Neon" preference holds that exact string. It starts bloom
        // at 0.5.
        m_Neon = PlayerPrefs.GetString("Neon") == "Please";
        if (m_Neon)
        {
            PostProcessingRuntime.instance.SetBloom(0.5f);
        }

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Re-locks and hides the cursor on a click, since something else may have released it.
        if (Input.GetMouseButtonDown(0) && !PublicVars.instance.PlayerDead)
        {
            Cursor.lockState = CursorLockMode.Locked;

            Cursor.visible = false;


        }
        FrenzyUpdate();
        if (!m_Gravity.PlayerStandingStill)
        {
            m_EnemiesKilledWhileStationary = 0;
        }
        

        if (m_WeaponOverHeating && !PublicVars.instance.PlayerDead)
        {
            // InverseLerp clamps to 0..1. With a 2 s cooldown started at t=5, the ratio at t=6 is
            // 0.5, so the bar and heat volume are at 0.5.
            m_HeatRatio = Mathf.InverseLerp(m_OverHeatStart, m_OverHeatStart + m_CooldownTime, Time.time);
            m_WeaponOverHeatBar.fillAmount = 1 - m_HeatRatio;
            m_HeatAudio.volume = 1 - m_HeatRatio;
            PublicVars.instance.Music.SetLowCut(1-m_HeatCutoffCurve.Evaluate(m_HeatRatio));
            if (m_Neon)
            {
                // Neon mode applies only half the curve's bloom reduction.
                PostProcessingRuntime.instance.SetBloom(1f - m_HeatVolumeCurve.Evaluate(m_HeatRatio) * 0.5f);
            }
            else
            {
                PostProcessingRuntime.instance.SetBloom(1f - m_HeatVolumeCurve.Evaluate(m_HeatRatio));
            }
            

            // Blinks the popup: visible for the first third of each interval. With an interval of
            // 0.9 it shows while time mod 0.9 is below 0.3.
            m_ExhaustedPopup.SetActive(Time.time % m_ExhaustedPopupInterval < m_ExhaustedPopupInterval / 3);
            // Exact equality works because InverseLerp returns exactly 1 once Time.time is past
            // the end.
            if (m_HeatRatio == 1)
            {
                m_WeaponOverHeating = false;
                m_WeaponOverHeatBar.fillAmount = 0;
                m_WeaponOverHeatBackground.SetActive(false);
                m_CurrentAmmo = m_MaxAmmo;
                UpdateAmmoIcons(false);
                m_Heat = 0f;
                m_ExhaustedPopup.SetActive(false);
                
                m_CurrentTeleCharges = m_TeleportCharges;
                SetTeleportChargeIcons();
                ShakeAllTeleCharges(true);
            }
        }
        else if (m_Heat >= 1f)
        {
            m_WeaponOverHeating = true;
            m_OverHeatStart = Time.time;
            m_WeaponOverHeatBackground.SetActive(true);
            m_WeaponOverHeatBar.fillAmount = 1;
            foreach(GameObject o in m_TeleChargeIcons)
            {
                o.SetActive(false);
            }
        }
        // NO_REST halves the recharge period.
        float recharge = PublicVars.instance.PowerUps.PowerUpActive[PowerUps.Types.NO_REST] ? m_TeleportRecharge * 0.5f : m_TeleportRecharge; 
        // Charges do not recharge while overheating, and at most one charge returns per frame.
        if (!m_WeaponOverHeating && m_CurrentTeleCharges < m_TeleportCharges && Time.time > m_TeleRechargeStart + recharge)
        {
            m_CurrentTeleCharges++;
            if(m_CurrentTeleCharges == m_TeleportCharges)
            {
                // A streak of two or more dash kills resets the NO_REST popup counter once the
                // charges are full.
                if(m_DashKillsWithoutResting >= 2)
                {
                    PublicVars.instance.PowerUps.ResetPopupCounter(PowerUps.Types.NO_REST);
                }
                m_DashKillsWithoutResting = 0;
            }
            m_TeleRechargeStart = Time.time;
            SetTeleportChargeIcons();
            // Shakes the icon of the charge just restored; index is count minus one.
            ShakeTeleCharges(m_CurrentTeleCharges - 1, true);
        }

        //INPUT SWITCHING
        if (m_CurrentInput == InputType.mouse)
        {
            // Moving the right stick past half tilt switches to controller aim. Only the
            // MouseSwitch button switches back.
            if (new Vector2(Input.GetAxis("RHorizontal"), Input.GetAxis("RVertical")).magnitude > 0.5f)
            {
                if (new Vector2(Input.GetAxis("RHorizontal"), Input.GetAxis("RVertical")).magnitude > 0.5f) { print("Magnitude"); }
                print("Switching to xbox");
                m_CurrentInput = InputType.xbox;
            }
        }
        else if (m_CurrentInput == InputType.xbox)
        {
            if (Input.GetButtonDown("MouseSwitch"))
            {
                m_CurrentInput = InputType.mouse;
            }
        }

        //SECOND SHOT
        if (doubleShot && Time.time > doubleShotTimer + (0.075f))
        {
            doubleShot = false;
            m_WeaponScript.Fire(doubleAimDir, gameObject);
        }
        if (!PublicVars.instance.PlayerDead)
        {
            switch (m_CurrentInput)
            {
                case InputType.xbox:
                    rightStickDir = new Vector2(Input.GetAxis("RHorizontal"), Input.GetAxis("RVertical"));
                    stickMagnitude = rightStickDir.magnitude;

                    // Dead zone of 0.5. Inside it, aimDir keeps its last value. Length scales with
                    // tilt: tilt 1 gives length 10, tilt 0.6 gives 0.6 × 7 = 4.2.
                    if (stickMagnitude > 0.5)
                    {
                        aimDir = rightStickDir * (2.5f + 7.5f * stickMagnitude);
                        anim.SetFloat("VertAim", aimDir.y);
                        anim.SetFloat("HorAim", aimDir.x);
                    }
                    // Normalized, so the controller crosshair always sits at crosshairDistance
                    // from the player.
                    crosshairOffset = aimDir.normalized * crosshairDistance;
                    crosshair.transform.position = transform.position + new Vector3(crosshairOffset.x, crosshairOffset.y, 0);
                    break;
                case InputType.mouse:
                    // Uses viewport coordinates at depth 10 from the camera. aimDir is then the
                    // world vector from player to crosshair, not normalized.
                    crosshair.transform.position = Camera.main.ViewportToWorldPoint(new Vector3(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height, 10f));
                    rightStickDir = crosshair.transform.position - transform.position;
                    aimDir = rightStickDir;
                    anim.SetFloat("VertAim", aimDir.y);
                    anim.SetFloat("HorAim", aimDir.x);
                    break;
                default:
                    break;
            }
            if (m_Health.Bleeding)
            {
                scaledInterval = m_BleedingFireInterval;
            }
            else
            {
                scaledInterval = m_FireInterval;
            }
            if (m_Frenzied)
            {
                scaledInterval *= m_FrenzyIntervalMult;
                if(PublicVars.instance.PowerUps.PowerUpActive[PowerUps.Types.STATUE] && m_Gravity.PlayerStandingStill)
                {
                    scaledInterval *= m_FrenzyIntervalMult;
                }
            }

            // Either held Fire1 or the right trigger past 0.9 while its edge flag is set.
            if (Input.GetButton("Fire1") || (m_FireTriggerUp && Input.GetAxisRaw("RightTrigger") > 0.9f))
            {
                // A zero timeScale blocks firing while paused.
                if (Time.time > m_LastFired + scaledInterval && Time.timeScale != 0)
                {
                        // Ammo drops once per trigger pull, even when QUICK_DRAW fires two
                        // bullets. It drops before firing, so the shot that empties ammo still
                        // goes out while StartOverHeat begins.
                        UpdateAmmoIcons(true);
                        m_LastFired = Time.time;
                    if (PublicVars.instance.PowerUps.PowerUpActive[PowerUps.Types.QUICK_DRAW])
                    {
                        // Each axis of the aim vector gets a random offset within ±range. Because
                        // aimDir is not normalized, a long aim vector, such as a distant mouse
                        // crosshair, spreads less in angle than a short one.
                        float range = PublicVars.instance.PowerUps.PowerUpActive[PowerUps.Types.STATUE] && m_Gravity.PlayerStandingStill ? 0.7f:0.5f;
                        Vector2 dir = aimDir + new Vector2(UnityEngine.Random.Range(-range, range), UnityEngine.Random.Range(-range, range));
                        if (m_Frenzied)
                        {
                            m_WeaponScript.Fire(dir, gameObject, true);
                        }
                        else
                        {
                            m_WeaponScript.Fire(dir, gameObject);
                        }

                        // Second spread shot: it fires immediately when frenzied, otherwise it is
                        // queued for the delayed path above.
                        dir = aimDir + new Vector2(UnityEngine.Random.Range(-range, range), UnityEngine.Random.Range(-range, range));
                        if (m_Frenzied)
                        {
                            m_WeaponScript.Fire(dir, gameObject, true);
                        }
                        else
                        {
                            doubleShot = true;
                            doubleAimDir = dir;
                            doubleShotTimer = Time.time;
                        }
                    }
                    else
                    {
                        if (m_Frenzied)
                        {
                            m_WeaponScript.Fire(aimDir, gameObject, true);
                        }
                        else
                        {
                            m_WeaponScript.Fire(aimDir, gameObject);
                        }
                    }
                    // Shake and kickback both use the weapon's KickBackAmount. The camera is
                    // pushed opposite the aim, scaled by PreferenceScale.
                    CameraFollow.instance.Shake(0.5f, m_WeaponScript.KickBackAmount);
                    CameraFollow.instance.transform.position -= (Vector3)aimDir.normalized * m_WeaponScript.KickBackAmount * CameraFollow.instance.PreferenceScale;
                }
            }
            
            if (Input.GetButtonDown("Teleport") || (m_TeleTriggerUp && Input.GetAxisRaw("LeftTrigger") > 0.9f))
            {
                // A dash needs no overheat and at least one charge. A failed attempt does not
                // clear the trigger flag.
                if (!m_WeaponOverHeating && m_CurrentTeleCharges > 0)
                {
                    m_TeleTriggerUp = false;

                    m_TeleportOrigin = transform.position;
                    Vector3 ShiftTranslation = Vector3.zero;
                    // Direction comes from the movement axes. With no movement input it is zero,
                    // ShiftTranslation stays zero, and no charge is spent.
                    m_TeleportDir = new Vector3(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical")).normalized;
                    float teleDist = m_TeleportDistance + m_TeleportDamageOvershoot;
                    Vector2 boundBox = m_Gravity.HalfBounds * 2;
                    // When touching floor or ceiling and dashing purely sideways, the box height
                    // is halved. The wall case below halves the width for purely vertical dashes.
                    // This shrinks the box on the axis that touches the surface.
                    if (m_Gravity.Grounded || m_Gravity.Ceilinged)
                    {
                        if (m_TeleportDir.y == 0)
                        {
                            boundBox = new Vector2(m_Gravity.HalfBounds.x * 2, m_Gravity.HalfBounds.y);
                        }
                    }
                    if (m_Gravity.LeftWalled || m_Gravity.RightWalled)
                    {
                        if (m_TeleportDir.x == 0)
                        {
                            boundBox = new Vector2(m_Gravity.HalfBounds.x, m_Gravity.HalfBounds.y * 2);
                        }
                    }
                    // First tries the full distance with the contact-adjusted box against wall
                    // layers.
                    if (!Physics2D.OverlapBox(transform.position + m_TeleportDir * m_TeleportDistance, boundBox, 0, m_WallLayers))
                    {
                        ShiftTranslation = m_TeleportDir * m_TeleportDistance;
                        teleDist = m_TeleportDistance + m_TeleportDamageOvershoot;
                    }
                    else
                    {
                        bool found = false;
                        // Otherwise it scans from 1.125 times the distance down to 0 in steps of
                        // 0.0625, which is 19 samples, and keeps the first free spot. With
                        // distance 4 it tries 4.5, 4.25, 4.0 and so on. Landing on mult 0 gives
                        // zero translation and no dash.
                        for (float mult = 1.125f; mult >= 0; mult -= 0.0625f)
                        {
                            if (!found && !Physics2D.OverlapBox(transform.position + m_TeleportDir * mult * m_TeleportDistance, boundBox, 0, m_WallLayers))
                            {
                                ShiftTranslation = m_TeleportDir * mult * m_TeleportDistance;
                                teleDist = m_TeleportDistance * mult + m_TeleportDamageOvershoot;
                                found = true;
                            }
                        }
                    }
                    if(ShiftTranslation != Vector3.zero)
                    {
                        DecrementTeleCharges();
                        // Sprite position is captured before moving so the dash ghosts start at
                        // the old spot.
                        Vector3 spriteOg = m_SpriteObject.transform.position;
                        transform.position += ShiftTranslation;
                        SFX.instance.PlayEffect(SFX.SFXTypes.Teleport);

                        m_TeleportTime = Time.time;
                        float width = 1f;

                        // DASH_OVERSHOOT extends the enemy sweep by 3.5 instead of 1.
                        float hitDist = PublicVars.instance.PowerUps.PowerUpActive[PowerUps.Types.DASH_OVERSHOOT] ? teleDist + 3.5f : teleDist + 1f;
                        for (int i = 0; i < m_DashGhosts.Length; i++)
                        {
                            m_DashGhosts[i].SetDashGhost(i + 1, m_DashGhosts.Length, spriteOg, spriteOg + ShiftTranslation.normalized * (hitDist - 1), sr.sprite);
                        }
                        
                        // The cast starts one unit behind the origin, so it reaches hitDist − 1
                        // past the origin. For example, with distance 4 and overshoot 1, teleDist
                        // is 5, hitDist is 6, and enemies up to 5 units ahead are swept with a
                        // circle of radius 0.5.
                        RaycastHit2D[] enemyHits = Physics2D.CircleCastAll(m_TeleportOrigin - ShiftTranslation.normalized /*backing up a little*/, width / 2, ShiftTranslation, hitDist, m_EnemyLayers);
                        if (enemyHits.Length > 0)
                        {
                            bool skipOvershoot = false;
                            // Hitting more than one enemy counts toward FAT_DASH. Without that
                            // power-up, the overshoot check below is skipped.
                            if (enemyHits.Length > 1)
                            {
                                PublicVars.instance.PowerUps.IncrementPopupCounter(PowerUps.Types.FAT_DASH, transform.position + Vector3.down*2);
                                if (!PublicVars.instance.PowerUps.PowerUpActive[PowerUps.Types.FAT_DASH])
                                {
                                    skipOvershoot = true;
                                }
                            }
                            // Counts only when the dash left fewer than 2 charges.
                            if(m_CurrentTeleCharges < 2)
                            {
                                m_DashKillsWithoutResting++;
                            }
                            if (m_DashKillsWithoutResting >= 2)
                            {
                                PublicVars.instance.PowerUps.IncrementPopupCounter(PowerUps.Types.NO_REST, transform.position + Vector3.up * 2);
                            }
                            SFX.instance.PlayEffect(SFX.SFXTypes.BloodSplat);
                            m_CurrentAmmo = m_MaxAmmo;
                            UpdateAmmoIcons(false);

                            // Negative values are passed as health change. BOSS_DASH raises the
                            // damage from 5 to 20.
                            float dashDamage = PublicVars.instance.PowerUps.PowerUpActive[PowerUps.Types.BOSS_DASH] ? -20 : -5;
                            foreach (RaycastHit2D col in enemyHits)
                            {
                                // Every enemy-layer hit is assumed to have an EnemyHealth. The
                                // last argument grows by 15 for each enemy hit in this dash.
                                col.transform.gameObject.GetComponent<EnemyHealth>().ChangeHealth(dashDamage, m_TeleportDir, 3, enemyHits.Length * 15);
                                if (col.transform.gameObject.GetComponent<EnemyHealth>().IsBoss)
                                {
                                    PublicVars.instance.PowerUps.IncrementPopupCounter(PowerUps.Types.BOSS_DASH, col.transform.position);
                                }
                                if (!skipOvershoot)
                                {
                                    // A squared distance under 2 means the enemy is within about
                                    // 1.41 units of the player's new position.
                                    if((col.transform.position - transform.position).sqrMagnitude < 2)
                                    {
                                        PublicVars.instance.PowerUps.IncrementPopupCounter(PowerUps.Types.DASH_OVERSHOOT, col.transform.position);
                                    }
                                }
                                
                            }
                            SFX.instance.PlayFX(m_TeleportSquish, m_SquishVolume);
                            if(enemyHits.Length > 1)
                            {
                                SFX.instance.PlayFX(m_TeleMultiBlip, m_MultiBlipVolume);
                            }
                        }


                        // Blood bags use teleDist + 1 and so never get the DASH_OVERSHOOT
                        // extension. Hits without a BloodBag component are ignored.
                        RaycastHit2D[] bloodBagHits = Physics2D.CircleCastAll(m_TeleportOrigin - ShiftTranslation.normalized /*backing up a little*/, width / 2, ShiftTranslation, teleDist + 1f, m_BloodBagLayers);
                        if (bloodBagHits.Length > 0)
                        {
                            foreach (RaycastHit2D col in bloodBagHits)
                            {
                                if (col.transform.gameObject.GetComponent<BloodBag>())
                                {
                                    col.transform.gameObject.GetComponent<BloodBag>().ExtTrigger();
                                }
                                
                            }
                        }
                    }
                }
            }
            // Re-arms each trigger once its axis falls below 0.9.
            if (!m_TeleTriggerUp && Input.GetAxisRaw("LeftTrigger") < 0.9f)
            {
                m_TeleTriggerUp = true;
            }
            if (!m_FireTriggerUp && Input.GetAxisRaw("RightTrigger") < 0.9f)
            {
                m_FireTriggerUp = true;
            }
        }
        
    }
    /// <summary>
    /// Starts the cooldown timed by Update, maxes the music low cut and bloom, and empties all dash
    /// charges until the cooldown completes.
    /// </summary>
    public void StartOverHeat()
    {
        m_WeaponOverHeating = true;
        m_OverHeatStart = Time.time;
        m_WeaponOverHeatBackground.SetActive(true);
        CameraFollow.instance.Shake(1f, 2f);
        PublicVars.instance.Music.SetLowCut(1f);
        PostProcessingRuntime.instance.SetBloom(1f);

        m_CurrentTeleCharges = 0;
        SetTeleportChargeIcons();
        ShakeAllTeleCharges(false);
    }
    /// <summary>
    /// With m_MaxAmmo 10, the tenth shot reaches 0 and starts overheat. The check uses &lt;= so a
    /// count that is already below zero still triggers it.
    /// </summary>
    void DecrementAmmo()
    {
        m_CurrentAmmo--;
        if (m_CurrentAmmo <= 0)
        {
            StartOverHeat();
        }
    }
    /// <summary>
    /// Fills the frenzy meter by the boost times frenzyScale. While frenzied it only tops up,
    /// clamped to 1, and does not restart the grace timer. Otherwise, reaching 1 enters frenzy,
    /// swaps the bars, shakes, plays particles and plays the start sound.
    /// </summary>
    public void RefundHeat(float frenzyScale)
    {
        if (m_Frenzied)
        {

            m_FrenzyLevel += m_FrenziedBoostAmount * frenzyScale;
            m_FrenzyLevel = Mathf.Clamp01(m_FrenzyLevel);
        }
        else
        {
            m_FrenzyLevel += m_FrenzyBoostAmount * frenzyScale;
            m_FrenzyBar.fillAmount = m_FrenzyLevel;
            m_FrenzyLastIncreased = Time.time;
            if(m_FrenzyLevel >= 1)
            {
                m_FrenzyLevel = 1;
                m_Frenzied = true;
                m_FrenziedBG.SetActive(true);
                m_FrenzyBar.fillAmount = 0;
                m_FrenziedBar.fillAmount = 1;
                m_FrenzyBarShake.StartShake();
                foreach(ParticleSystem ps in m_FrenzyStartParticles)
                {
                    ps.Play();
                }
                SFX.instance.PlayFX(m_FrenzyStartSFX);
            }
        }
    }
    /// <summary>
    /// Frenzy drains every frame. With a frenzied drop rate of 0.2 per second, a full meter lasts 5
    /// s without refills. Outside frenzy it drains only after the grace period and is floored at 0.
    /// </summary>
    void FrenzyUpdate()
    {
        if (m_Frenzied)
        {
            
            m_FrenzyLevel -= m_FrenziedDropRate * Time.deltaTime;
            m_FrenziedBar.fillAmount = m_FrenzyLevel;
            if(m_FrenzyLevel <= 0)
            {
                m_FrenzyLevel = 0;
                m_Frenzied = false;
                m_FrenziedBG.SetActive(false);
                m_FrenzyBar.fillAmount = 0;
                m_FrenziedBar.fillAmount = 0;
                m_FrenzyBarShake.StartShake();
            }
        }
        else if(Time.time > m_FrenzyLastIncreased + m_FrenzyGracePeriod)
        {
            m_FrenzyLevel -= m_FrenzyDropRate * Time.deltaTime;
            if(m_FrenzyLevel <= 0)
            {
                m_FrenzyLevel = 0;
            }
            m_FrenzyBar.fillAmount = m_FrenzyLevel;
        }
    }
    /// <summary>
    /// Ignored during overheat. The result is clamped to 0..m_MaxAmmo, so a negative amount can
    /// reach 0 without starting overheat.
    /// </summary>
    public void AddAmmo(int extraAmmo)
    {
        if (!m_WeaponOverHeating)
        {
            m_CurrentAmmo = Mathf.Clamp(m_CurrentAmmo + extraAmmo, 0, m_MaxAmmo);
            UpdateAmmoIcons(false);
        }

    }
    /// <summary>
    /// Restarts the recharge timer, so each dash delays the next restored charge by a full period.
    /// </summary>
    void DecrementTeleCharges()
    {
        m_CurrentTeleCharges--;
        m_TeleRechargeStart = Time.time;
        SetTeleportChargeIcons();
        ShakeTeleCharges(m_CurrentTeleCharges, false);
    }
    /// <summary>
    /// index is a charge position. Sound plays only when a charge is restored.
    /// </summary>
    void ShakeTeleCharges(int index, bool goingUp)
    {
        m_TeleIconShakes[index].StartShake();
        if (goingUp)
        {
            SFX.instance.PlayFX(m_TeleIconNoises[index]);
        }
    }
    /// <summary>
    /// Shakes icons 0 to m_TeleportCharges − 1. The refill sound always uses noise index 2.
    /// </summary>
    void ShakeAllTeleCharges(bool goingUp)
    {
        for (int i = 0; i < m_TeleportCharges; i++)
        {
            m_TeleIconShakes[i].StartShake();
        }
        if (goingUp)
        {
            SFX.instance.PlayFX(m_TeleIconNoises[2]);
        }
    }
    void SetTeleportChargeIcons()
    {
        for(int i = 0; i < m_TeleportCharges; i++)
        {
            m_TeleChargeIcons[i].SetActive(i < m_CurrentTeleCharges);
        }
    }
    /// <summary>
    /// With down set, ammo is spent first, which can start overheat, and then the text shows the
    /// new count.
    /// </summary>
    void UpdateAmmoIcons(bool down)
    {
        if (down)
        {
            DecrementAmmo();
        }
        m_AmmoText.text = m_CurrentAmmo.ToString();
    }
    /// <summary>
    /// Returns 1 when not overheating. During cooldown it returns the cutoff curve at the current
    /// ratio.
    /// </summary>
    public float HeatSpeedReduction()
    {
        if(m_WeaponOverHeating)
        {
            return m_HeatCutoffCurve.Evaluate(m_HeatRatio);
        }
        return 1f;
    }

    /// <summary>
    /// Counts a kill only while standing still. Update clears the count on movement, and Statue
    /// reads it.
    /// </summary>
    public void EnemyDied()
    {
        if(m_Gravity.PlayerStandingStill)
        {
            m_EnemiesKilledWhileStationary++;
        }
    }

    
}
