/*
 * Moves a single player body each frame by changing its transform directly. Input axes add thrust,
 * while drag bleeds momentum off; the drag is scaled by the weapon's heat and by recent firing.
 * The vertical step and then the horizontal step are each clipped against the nearest surface
 * found by two parallel rays. The distances from those casts drive the Grounded, Ceilinged and
 * wall properties, and the momentum also feeds animator parameters and a volume fade. Start must
 * run before NewScene can fire animation triggers, and other scripts freeze or reset movement
 * through the door, death and menu methods.
 */
using UnityEngine;

public class Gravity : MonoBehaviour
{
    public static Gravity instance;

    float m_PerFrameVelocity;
    float m_PerFrameSpeed;

    public Vector2 HalfBounds { get { return m_HalfBounds; } }

    [SerializeField] Vector2 m_HalfBounds;
    [SerializeField] float m_Inset;
    [SerializeField] LayerMask m_GroundLayers;
    [SerializeField] LayerMask m_WallLayers;
    [SerializeField] LayerMask m_CeilingLayers;
    [SerializeField] float m_GroundDistance;
    [SerializeField] float m_CeilingDistance;
    [SerializeField] float m_LeftWallDistance;
    [SerializeField] float m_RightWallDistance;
    /// <summary>
    /// These are true when the last movement cast found the surface within 0.01 units of the box
    /// edge. A cast that hits nothing stores 100, so the flags are false then.
    /// </summary>
    public bool Grounded { get { return m_GroundDistance < 0.01f; } }
    public bool Ceilinged { get { return m_CeilingDistance < 0.01f; } }
    public bool LeftWalled { get { return m_LeftWallDistance < 0.01f; } }
    public bool RightWalled { get { return m_RightWallDistance < 0.01f; } }
    bool m_Grounded;
    bool m_Ceilinged;

    bool m_UseGravity;
    public bool UseGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
    Vector2 m_ThrustDirection;
    [SerializeField]                Vector2 m_MomentumDirection;
    [SerializeField]                float m_ThrustForce;
    [SerializeField]                float m_SpaceDrag;
    [SerializeField]                float m_OverHeatDrag;
    [SerializeField]                float m_FiringBonusDrag;


    [SerializeField] float m_AudioFadeTime;
    float m_FadeStartTime;
    float m_AudioStart;
    float m_AudioTarget;
    float m_AudioRatio;
    bool m_Running;

    AudioSource m_Audio;

    RaycastHit2D m_FrontHit;
    RaycastHit2D m_BackHit;
    RaycastHit2D m_TopHit;
    RaycastHit2D m_BottomHit;

    Vector3 m_TopLeft;
    Vector3 m_TopRight;
    Vector3 m_BottomLeft;
    Vector3 m_BottomRight;
    Vector3 m_LeftUp;
    Vector3 m_LeftDown;
    Vector3 m_RightUp;
    Vector3 m_RightDown;

    bool m_MenuOpen;
    public bool FreezeMovement { get { return m_FreezeMovement; } set { m_FreezeMovement = value; } }
    bool m_FreezeMovement;

    Animator m_Anim;
    public Animator Anim { get { return m_Anim; } }

    Aim m_Aim;

    /// <summary>
    /// Squared speed is compared against 0.1, so any speed below roughly 0.316 units per second
    /// counts as still; SetThrusterVolume uses the same threshold.
    /// </summary>
    public bool PlayerStandingStill { get { return m_MomentumDirection.sqrMagnitude < 0.1f; } }

    bool m_HasInitialized;

    /// <summary>
    /// The first Gravity to wake becomes instance, and any later one destroys its own GameObject at
    /// the end of the frame.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        m_Anim = GetComponentInChildren<Animator>();
        m_Anim.runtimeAnimatorController = GlobalVars.instance.GetCharacter().m_AnimatorOverride;
        m_Audio = GetComponent<AudioSource>();
        m_Aim = GetComponent<Aim>();
        // Ray origins are computed once here from m_HalfBounds and m_Inset, so changing either at
        // run time does not move the casts unless this is called again.
        CalculateOrigins();
        m_UseGravity = true;
        // NewScene can reach m_Anim only after this is set, because m_Anim is fetched above.
        m_HasInitialized = true;
        m_FreezeMovement = true;
        m_MenuOpen = true;
    }

    // Update is called once per frame
    void Update()
    {
        // While the player is dead nothing here runs, so momentum, animator parameters and audio
        // volume all hold their last values.
        if (!PublicVars.instance.PlayerDead)
        {
            ThrustMovement();
            m_Anim.SetFloat("AbsSpeed", m_MomentumDirection.sqrMagnitude);
            m_Anim.SetFloat("VertSpeed", m_MomentumDirection.y);
            m_Anim.SetFloat("HorSpeed", m_MomentumDirection.x);
            SetThrusterVolume();
        }
    }

    private void SetThrusterVolume()
    {
        // A fade from 0 to 0.4 starts when the body is nearly still with gravity off, and a fade
        // back to 0 starts once it moves. m_Running stops either branch from restarting a fade
        // that is already under way.
        if (m_MomentumDirection.sqrMagnitude < 0.1f)
        {
            if (!m_Running && !m_UseGravity)
            {
                m_Running = true;
                m_FadeStartTime = Time.time;
                m_AudioStart = 0f;
                m_AudioTarget = 0.4f;
            }
        } else if (m_Running)
        {
            m_Running = false;
            m_FadeStartTime = Time.time;
            m_AudioStart = 0.4f;
            m_AudioTarget = 0f;
        }
        // InverseLerp clamps to 0..1, so the volume holds at the target once the fade ends. For
        // example, with m_AudioFadeTime 0.5, a quarter second after a fade-in starts the ratio is
        // 0.5 and the volume is 0.2.
        m_AudioRatio = Mathf.InverseLerp(m_FadeStartTime, m_FadeStartTime + m_AudioFadeTime, Time.time);
        m_Audio.volume = Mathf.Lerp(m_AudioStart, m_AudioTarget, m_AudioRatio);
    }

    private void ThrustMovement()
    {
        // Lerp clamps its factor to 0..1: a factor of 1 gives m_SpaceDrag and 0 gives
        // m_OverHeatDrag. Shots within the last 0.2 seconds add m_FiringBonusDrag on top.
        float drag = Mathf.Lerp(m_OverHeatDrag, m_SpaceDrag, m_Aim.HeatSpeedReduction());
        if (Time.time < m_Aim.LastFired + 0.2f)
        {
            drag += m_FiringBonusDrag;
        }
        
        // Each frame removes the fraction drag times deltaTime of momentum; with drag 2 at 50
        // frames per second, that is 4 percent per frame. This uses the raw frame time, while the
        // thrust below uses a clamped one.
        m_MomentumDirection -= m_MomentumDirection * drag * Time.deltaTime;
        m_ThrustDirection = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
        // Capping the step at 1/30 second keeps a long frame from adding a large burst of thrust;
        // a 0.1 second frame adds only a third of its share.
        float deltaTime = Mathf.Clamp(Time.deltaTime, 0f, 1f / 30f);
        m_MomentumDirection += m_ThrustDirection * m_ThrustForce * deltaTime;

        // Vertical motion is resolved first, so the horizontal rays are cast from the position
        // after the vertical move.
        TryVerticalMovement(m_MomentumDirection.y);
        TryHorizontalMovement(m_MomentumDirection.x);

        // Moving while the statue power-up is active resets its popup counter.
        if (PublicVars.instance.PlayerAim.Statue && m_MomentumDirection.sqrMagnitude > 0.1f)
        {
            PublicVars.instance.PowerUps.ResetPopupCounter(PowerUps.Types.STATUE);
        }
    }

    /// <summary>
    /// The vacuum flag is not read; the trigger fires only after Start has run.
    /// </summary>
    public void NewScene(bool vacuum)
    {
        if (m_HasInitialized)
        {
            m_Anim.SetTrigger("NewScene");
        }
    }

    public void DoorsOpening()
    {
        m_FreezeMovement = true;
        m_Anim.SetTrigger("SceneTransition");
    }

    public void DoorReset()
    {
        m_FreezeMovement = false;
        m_MomentumDirection = Vector2.zero;
        m_MomentumDirection = Vector2.zero;
    }

    public void Die()
    {
        m_FreezeMovement = true;
        m_MomentumDirection = Vector2.zero;
        m_MomentumDirection = Vector2.zero;
        m_Anim.SetTrigger("Die");
    }

    /// <summary>
    /// The y momentum becomes this frame's step, and the method casts both down and up every time,
    /// so the ground and ceiling distances stay current whichever way the body moves. Rays start
    /// m_Inset inside the box and reach m_Inset past the step, and CastRays subtracts the inset, so
    /// each result is the gap from the box edge.
    /// </summary>
    void TryVerticalMovement(float speed)
    {        
        m_PerFrameVelocity = speed * Time.deltaTime;
        m_GroundDistance = CastRays(out m_FrontHit, out m_BackHit, Vector2.down, m_BottomLeft, m_BottomRight, Mathf.Abs(m_PerFrameVelocity), m_GroundLayers);
        m_CeilingDistance = CastRays(out m_FrontHit, out m_BackHit, Vector2.up, m_TopLeft, m_TopRight, Mathf.Abs(m_PerFrameVelocity), m_CeilingLayers);

        // Moving down further than the gap snaps the body onto the surface and zeroes y momentum.
        // For example, a step of -0.06 with ground 0.04 below moves exactly 0.04. A negative gap,
        // where the surface lies within the inset band, moves the body back up out of it.
        if (m_PerFrameVelocity < 0f && m_GroundDistance < Mathf.Abs(m_PerFrameVelocity))
        {
            transform.position += Vector3.down * m_GroundDistance;
            m_MomentumDirection = new Vector2(m_MomentumDirection.x, 0f);
            m_Grounded = true;
        }
        else if (m_PerFrameVelocity > 0f && m_CeilingDistance < Mathf.Abs(m_PerFrameVelocity))
        {
            transform.position += Vector3.up * m_CeilingDistance;
            m_MomentumDirection = new Vector2(m_MomentumDirection.x, 0f);
            m_Ceilinged = true;
        }
        else
        {
            // No surface blocks the step, so the full step is applied and both contact flags
            // clear.
            transform.position += Vector3.up * m_PerFrameVelocity;
            m_Grounded = false;
            m_Ceilinged = false;
        }
    }

    /// <summary>
    /// This uses the same scheme as TryVerticalMovement on the x axis with the wall layers, casting
    /// left from the two left origins and right from the two right ones. A blocking wall zeroes
    /// only x momentum, so vertical motion carries on.
    /// </summary>
    public void TryHorizontalMovement(float speed)
    {
        m_PerFrameSpeed = speed * Time.deltaTime;
        m_LeftWallDistance = CastRays(out m_TopHit, out m_BottomHit, Vector2.left, m_TopLeft, m_BottomLeft, Mathf.Abs(m_PerFrameSpeed), m_WallLayers);
        m_RightWallDistance = CastRays(out m_TopHit, out m_BottomHit, Vector2.right, m_TopRight, m_BottomRight, Mathf.Abs(m_PerFrameSpeed), m_WallLayers);

        if (m_PerFrameSpeed < 0f && m_LeftWallDistance < Mathf.Abs(m_PerFrameSpeed))
        {
            transform.position += Vector3.left * m_LeftWallDistance;
            m_MomentumDirection = new Vector2(0f, m_MomentumDirection.y);
        }
        else if (m_PerFrameSpeed > 0f && m_RightWallDistance < Mathf.Abs(m_PerFrameSpeed))
        {
            transform.position += Vector3.right * m_RightWallDistance;
            m_MomentumDirection = new Vector2(0f, m_MomentumDirection.y);
        }
        else
        {
            transform.position += Vector3.right * m_PerFrameSpeed;
        }
    }

    /// <summary>
    /// Casts upward from two points just below the top corners, with a length set by the last
    /// vertical step, and applies the same nearer-hit rule as CastRays, returning 100 when neither
    /// ray hits.
    /// </summary>
    float CastGroundRays()
    {
        m_FrontHit = Physics2D.Raycast(transform.position + new Vector3(m_HalfBounds.x, m_HalfBounds.y - m_Inset), Vector2.up, m_Inset + Mathf.Abs(m_PerFrameVelocity), m_GroundLayers);
        m_BackHit = Physics2D.Raycast(transform.position + new Vector3(-m_HalfBounds.x, m_HalfBounds.y - m_Inset), Vector2.up, m_Inset + Mathf.Abs(m_PerFrameVelocity), m_GroundLayers);

        if (m_FrontHit && m_BackHit)
        {
            if (m_FrontHit.distance < m_BackHit.distance)
            {
                return m_FrontHit.distance - m_Inset;
            }
            else
            {
                return m_BackHit.distance - m_Inset;
            }
        }
        else if (m_FrontHit)
        {
            return m_FrontHit.distance - m_Inset;
        }
        else if (m_BackHit)
        {
            return m_BackHit.distance - m_Inset;
        }
        return 100f;
    }

    /// <summary>
    /// Mirrors CastGroundRays by casting downward from just above the bottom corners on the ceiling
    /// layers.
    /// </summary>
    float CastCeilingRays()
    {
        m_FrontHit = Physics2D.Raycast(transform.position + new Vector3(m_HalfBounds.x, -(m_HalfBounds.y - m_Inset)), Vector2.down, m_Inset + Mathf.Abs(m_PerFrameVelocity), m_CeilingLayers);
        m_BackHit = Physics2D.Raycast(transform.position + new Vector3(-m_HalfBounds.x, -(m_HalfBounds.y - m_Inset)), Vector2.down, m_Inset + Mathf.Abs(m_PerFrameVelocity), m_CeilingLayers);

        if (m_FrontHit && m_BackHit)
        {
            if (m_FrontHit.distance < m_BackHit.distance)
            {
                return m_FrontHit.distance - m_Inset;
            }
            else
            {
                return m_BackHit.distance - m_Inset;
            }
        }
        else if (m_FrontHit)
        {
            return m_FrontHit.distance - m_Inset;
        }
        else if (m_BackHit)
        {
            return m_BackHit.distance - m_Inset;
        }
        return 100f;
    }

    /// <summary>
    /// Casts two parallel rays of length distance plus m_Inset and returns the nearer hit's
    /// distance minus m_Inset. The result is therefore measured from the box edge and can be
    /// negative when a surface lies inside the inset band. With no hit on either ray it returns
    /// 100, so the caller's snap test fails whenever the step is under 100 units.
    /// </summary>
    float CastRays(out RaycastHit2D iHit, out RaycastHit2D jHit, Vector2 castDirection, Vector3 castOrigin1, Vector3 castOrigin2, float distance, LayerMask layers)
    {
        iHit = Physics2D.Raycast(transform.position + castOrigin1, castDirection, distance + m_Inset, layers);
        jHit = Physics2D.Raycast(transform.position + castOrigin2, castDirection, distance + m_Inset, layers);

        if (iHit && jHit)
        {
            if (iHit.distance < jHit.distance)
            {
                return iHit.distance - m_Inset;
            }
            else
            {
                return jHit.distance - m_Inset;
            }
        }
        else if (iHit)
        {
            return iHit.distance - m_Inset;
        }
        else if (jHit)
        {
            return jHit.distance - m_Inset;
        }
        return 100f;
    }

    /// <summary>
    /// Corner origins are pulled m_Inset inward on both axes, so every ray starts inside the box
    /// along its cast axis. This matches the m_Inset that CastRays adds to the ray length and later
    /// subtracts.
    /// </summary>
    void CalculateOrigins()
    {
        m_LeftUp = new Vector3(-m_HalfBounds.x, m_HalfBounds.y - m_Inset);
        m_LeftDown = new Vector3(-m_HalfBounds.x, -(m_HalfBounds.y - m_Inset));
        m_RightUp = new Vector3(m_HalfBounds.x, m_HalfBounds.y - m_Inset);
        m_RightDown = new Vector3(m_HalfBounds.x, -(m_HalfBounds.y - m_Inset));
        m_TopLeft = new Vector3(-(m_HalfBounds.x - m_Inset), m_HalfBounds.y - m_Inset);
        m_TopRight = new Vector3(m_HalfBounds.x - m_Inset, m_HalfBounds.y - m_Inset);
        m_BottomLeft = new Vector3(-(m_HalfBounds.x - m_Inset), -(m_HalfBounds.y - m_Inset));
        m_BottomRight = new Vector3(m_HalfBounds.x - m_Inset, -(m_HalfBounds.y - m_Inset));
    }

    public void GravityActive(bool b)
    {
        m_UseGravity = b;
    }

    public void EndOfGame()
    {
        m_FreezeMovement = true;
    }

    public void BackToMenu()
    {
        m_MenuOpen = true;
        m_FreezeMovement = true;
    }
}
