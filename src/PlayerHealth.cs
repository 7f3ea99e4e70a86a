/*
 * Handles player hits with a bleed timer instead of hit points. ChangeHealth starts a bleed
 * window, and Update drives the flashing, danger bar, music filter and screen effects from how
 * much of that window is used. Die runs if the window runs out before OutOfDanger ends it. Each
 * bleed shortens the next window through ChangeBleedTime, which also accepts positive values.
 * After Die, Update ramps Time.timeScale and music pitch to zero over two unscaled seconds, then
 * calls EndLevel once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerHealth : Health
{
    //Members
    //VARIABLES
    [SerializeField]
    float m_DangerTime;
    [SerializeField]
    float m_DangerTimeReduction;
    [SerializeField]
    float m_InvulnerableTime;
    [SerializeField]
    float m_ExtraHitTimePenalty;
    /// <summary>
    /// Time.time when the current bleed began; extra hits move it earlier, which advances the bleed
    /// ratio.
    /// </summary>
    float m_DangerStart;
    /// <summary>
    /// Shared by two phases: while dead it is the time-scale factor falling from 1 to 0, while
    /// bleeding it is the fraction of the window used, from 0 to 1.
    /// </summary>
    float m_Ratio;

    //UI ELEMENTS
    [SerializeField]
    ScorePopup m_BleedTimePopup;
    [SerializeField]
    GameObject m_DangerBarBG;
    [SerializeField]
    Image m_DangerBar;
    [SerializeField]
    SpriteRenderer m_SpriteRenderer;
    [SerializeField]
    float m_FlashInteval;
    [SerializeField]
    ParticleSystem m_BleedParticles;
    [SerializeField]
    ParticleSystem m_BurstParticles;
    [SerializeField]
    GameObject m_BleedPopup;
    [SerializeField]
    Text m_BleedTimeText;
    [SerializeField]
    GUIShake m_BleedPopupTimeShake;
    [SerializeField]
    float m_BleedPopupInterval;
    float m_BleedTimer;
    [SerializeField]
    ParticleSystem m_BloodBagPop;
    [SerializeField]
    AudioClip m_BloodBagSFX;

    [SerializeField]
    TrailRenderer m_TrailRenderer;
    [SerializeField]
    Color m_BleedTrailColor;
    Color m_RegularTrailColor;

    bool m_InDanger;

    //REFERENCES
    [SerializeField]
    Animator m_Anim;
    Aim m_Aim;

    /// <summary>
    /// Recorded in unscaled time because Update lowers Time.timeScale after death.
    /// </summary>
    float m_TimeDied;
    bool m_LevelEnded;


    /// <summary>
    /// Last sprite passed to ChangeHealth, handed to PublicVars as the killer when Die runs.
    /// </summary>
    Sprite m_MostRecentAttacker;

    //GETTERS
    public bool Bleeding { get { return m_InDanger; } }

    //FUNCTIONS


    protected override void Start()
    {
        base.Start();
        m_Aim = GetComponentInParent<Aim>();
        m_RegularTrailColor = m_TrailRenderer.startColor;
        m_BleedTimeText.text = m_DangerTime.ToString() + "s";
        m_DangerTime += m_DangerTimeReduction;
    }

    // Update is called once per frame
    void Update()
    {

        if (PublicVars.instance.PlayerDead)
        {
            if (!m_LevelEnded)
            {
                // InverseLerp clamps, so the ratio falls linearly from 1 to 0 over the two real
                // seconds after death and then stays 0; unscaled time keeps this moving while
                // timeScale shrinks.
                m_Ratio = 1 - Mathf.InverseLerp(m_TimeDied, m_TimeDied + 2, Time.unscaledTime);
                Time.timeScale = m_Ratio;
                PublicVars.instance.Music.SetAudioPitch(m_Ratio);

                // EndLevel sets m_LevelEnded, which stops this branch, so it runs once.
                if (m_Ratio == 0)
                {
                    EndLevel();
                }

            }



        }
        if (m_InDanger && !PublicVars.instance.PlayerDead)
        {

            if (Time.time < m_DangerStart + m_InvulnerableTime)
            {

                // Hidden for the first half of each flash interval and shown for the second; with
                // 0.2, hidden from 0 to 0.1 and shown from 0.1 to 0.2.
                m_SpriteRenderer.enabled = (Time.time % m_FlashInteval) > m_FlashInteval / 2;
            } else
            {
                m_SpriteRenderer.enabled = true;
            }
            // Visible for the first third of each interval.
            m_BleedPopup.SetActive(Time.time % m_BleedPopupInterval < m_BleedPopupInterval/3);
            


            m_DangerBarBG.SetActive(true);
            m_Ratio = Mathf.InverseLerp(m_DangerStart, m_DangerStart + m_DangerTime, Time.time);
            // Full at ratio 0 and empty from 0.8 on, so a ratio of 0.4 gives half a bar.
            m_DangerBar.fillAmount = Mathf.InverseLerp(0.8f, 0f, m_Ratio);


            PublicVars.instance.Music.SetHighCut(Mathf.Lerp(0.5f, 1f, m_Ratio));
            PostProcessingRuntime.instance.SetRed(m_Ratio);
            PostProcessingRuntime.instance.SetAberration(m_Ratio);
            // InverseLerp clamps, so this equals 1 once m_DangerTime seconds have passed since
            // m_DangerStart.
            if (m_Ratio == 1)
            {
                Die();
            }

        } else
        {
            m_BleedPopup.SetActive(false);
            m_DangerBarBG.SetActive(false);
        }


    }



    /// <summary>
    /// The amount and direction are not used: any accepted hit either starts a bleed or, while
    /// bleeding, shortens it.
    /// </summary>
    public override void ChangeHealth(float difference, Vector2 damageDirection, Sprite attackerSprite)
    {
        if (!PublicVars.instance.PlayerDead && !m_Aim.m_TeleportInvulnerable && ! PublicVars.instance.Score.LevelEnded)
        {

            m_MostRecentAttacker = attackerSprite;
            // Hits inside the invulnerable window after a bleed starts only update the attacker.
            if (m_InDanger && !PublicVars.instance.PlayerDead && Time.time > m_DangerStart + m_InvulnerableTime)
            {
                m_BurstParticles.Play();
                // Moving the start earlier cuts the remaining bleed time by m_ExtraHitTimePenalty
                // seconds.
                m_DangerStart -= m_ExtraHitTimePenalty;
            } else if (!m_InDanger) {
                // Compared on the stored value, which still includes the reduction.
                if (m_DangerTime <= 1)
                {
                    Die();
                }
                else
                {
                    m_InDanger = true;
                    ChangeBleedTime(-m_DangerTimeReduction);
                    m_DangerStart = Time.time;
                    CameraFollow.instance.Shake(1, 2);
                    m_TrailRenderer.startColor = m_BleedTrailColor;
                    m_TrailRenderer.endColor = m_BleedTrailColor;
                    m_BurstParticles.Play();
                    m_BleedParticles.Play();
                    // Copied because Despawn removes each projectile from the active list, which
                    // would break enumeration of the original.
                    List<Projectile> temp = new List<Projectile>(PublicVars.instance.CurrentlyActivePlayerProjectiles);
                    foreach (Projectile p in temp)
                    {
                        print(p);
                        p.Despawn();
                    }

                    PublicVars.instance.Score.ResetMultiplier();
                }
            }

        }
    }

    public void Die()
    {

        // PlayerDead makes any later call do nothing.
        if (!PublicVars.instance.PlayerDead)
        {
            PublicVars.instance.PlayerDead = true;
            PublicVars.instance.m_KillerEnemySprite = m_MostRecentAttacker;
            m_Anim.SetTrigger("Die");

            m_TimeDied = Time.unscaledTime;
            PublicVars.instance.Score.EndLevel();
        }
    }

    public void BossDied()
    {
        
    }

    
    public void ChangeBleedTime(float dif)
    {

        m_DangerTime += dif;
        // Clamped at zero with no upper limit.
        m_DangerTime = Mathf.Clamp(m_DangerTime, 0, Mathf.Infinity);

        m_BleedTimeText.text = (m_DangerTime - m_DangerTimeReduction).ToString() + "s";

        // Mathf.Sign returns 1 for zero, so a zero change takes the gain branch; the popup reads
        // +1 or -1 whatever the size of dif.
        if (Mathf.Sign(dif) == 1)
        {
            m_BleedTimePopup.DisplayScore("+1", true);
            SFX.instance.PlayFX(m_BloodBagSFX);
            m_BloodBagPop.Play();
            CameraFollow.instance.Shake(1, 1);
        } else
        {
            m_BleedTimePopup.DisplayScore("-1", true);
        }
       


        m_BleedPopupTimeShake.StartShake();



    }


    public void EndLevel()
    {
        m_LevelEnded = true;
        PlayFabManager.instance.TryPostHighScore();
        PublicVars.instance.EnemiesKilledDisplay.StartDisplay();
        PublicVars.instance.Music.SetLowCut(0);
        PublicVars.instance.Music.SetHighCut(0);
    }

    public void OutOfDanger()
    {

        // Calls within 0.1 seconds of the bleed starting are ignored.
        if (!PublicVars.instance.PlayerDead && Time.time > m_DangerStart + 0.1f)
        {
            m_InDanger = false;


            //FX STUFF HERE

            m_BleedParticles.Stop();
            m_TrailRenderer.startColor = m_RegularTrailColor;
            m_TrailRenderer.endColor = m_RegularTrailColor;
            // Restores the sprite in case the flash left it hidden; Update hides the bar and popup
            // once m_InDanger is false.
            m_SpriteRenderer.enabled = true;


            PublicVars.instance.Music.SetHighCut(0f);
            PostProcessingRuntime.instance.SetRed(0);
            PostProcessingRuntime.instance.SetAberration(0);
        }


    }



}
