using System.Collections.Generic;
using UnityEngine;

public class SequencedBulletFirer : MonoBehaviour
{
    // This is going to be our bullet sequences
    // It is also going to be a serialised field so that we can test it throughout the duration of the coding and gameplay
    [SerializeField] private BulletSeqPreloader.BulletSeqs[] m_BulletSequences;

    // the sequence that was picked at random from the ones above
    private BulletSeqPreloader.BulletSeqs m_ChosenBulletSequence;

    // the point the bullets are fired from, if none is set the enemy's own position is used
    [SerializeField] private Transform m_FiringOrigin;

    // when set, the bullets only fire once through the sequence each time TriggerFire is called
    [SerializeField] private bool m_TriggeredBullets;

    private bool m_Active;

    // this is where the bullets fire from
    private Vector3 m_FirePos;

    // the delay before the next segment is fired
    private float m_Delay;
    // the time the last segment was fired
    private float m_Timer;
    // the indexes to keep track of where we are in the sequence
    private int m_SegIndex, m_BulletIndex;
    private string m_SeqFileString;
    private string[] m_SeqListString, m_SeqString, m_BulletAndAngleString;

    // a random one of these sounds plays each time a segment fires
    [SerializeField] private AudioClip[] m_FiringSounds;

    // the sprite passed on to the projectiles as the one that fired them
    [SerializeField] private Sprite m_FirerSprite;

    private AudioSource m_Audio;
    [SerializeField] private List<BulletSeqPreloader.Segment> m_Segments = new List<BulletSeqPreloader.Segment>();
    private Dictionary<string, Projectile.ProjTypes> projDict = new Dictionary<string, Projectile.ProjTypes>();

    void Start()
    {
        m_Timer = Time.time;
        m_Active = !m_TriggeredBullets;
        m_Audio = GetComponent<AudioSource>();

        // if no sprite was assigned, take the one from the spriterenderer in the children
        if (m_FirerSprite == null)
        {
            m_FirerSprite = gameObject.GetComponentInChildren<SpriteRenderer>().sprite;
        }

        // there is a specific string being called on and stored in a dictionary
        projDict.Add("Reg", Projectile.ProjTypes.selfPropReg);
        projDict.Add("RegA", Projectile.ProjTypes.selfAimReg);
        projDict.Add("Heat", Projectile.ProjTypes.selfPropHeat);
        projDict.Add("HeatA", Projectile.ProjTypes.selfAimHeat);

        // pick one of the bullet sequences at random and get its segments from the preloader
        m_ChosenBulletSequence = m_BulletSequences[Random.Range(0, m_BulletSequences.Length)];
        m_Segments = PublicVars.instance.BulletSeqPreloader.getBulletSequence(m_ChosenBulletSequence);
    }
    
    // In the update we fire the current segment once its delay has passed
    void Update()
    {
        if (m_Active && Time.time > m_Timer + m_Delay)
        {
            m_Timer = Time.time;
            
            if (m_FiringOrigin)
            {
                // setting the firing position to the firing origin
                m_FirePos = m_FiringOrigin.position;
            }
            else
            {
                m_FirePos = transform.position;
            }

            if (m_Segments[m_SegIndex].Bullets.Count > 0)
            {
                // fire every bullet of the current segment
                for (int i = 0; i < m_Segments[m_SegIndex].Bullets.Count; i++)
                {
                    Projectile proj = PublicVars.instance.ProjPool.GetProj(m_Segments[m_SegIndex].Bullets[i].Bullet);
                    proj.SetSourceObject(gameObject);
                    // place the bullet at the firing position
                    proj.transform.position = m_FirePos;
                    // and turn it to the bullet's angle
                    proj.transform.rotation = Quaternion.Euler(0, 0, m_Segments[m_SegIndex].Bullets[i].Angle);
                    proj.Fire(m_FirerSprite);
                }
                
                m_Audio.PlayOneShot(m_FiringSounds[Random.Range(0, m_FiringSounds.Length)]);
            }
            
            // here we are just going to take note of the delay before the next segment fires
            m_Delay = m_Segments[m_SegIndex].Delay;
            IncrementIndexes();
        }
    }

    void IncrementIndexes()
    {
        m_SegIndex = m_SegIndex + 1;
        // wrap back around to the start once we run past the last segment
        if (m_SegIndex >= m_Segments.Count)
        {
            m_SegIndex = 0;
            if(m_TriggeredBullets)
            {
                m_Active = false;
            }
        }
    }

    public void TriggerFire()
    {
        // reset the indexes and fire the first segment straight away
        m_BulletIndex = 0;
        m_SegIndex = 0;
        m_Timer = Time.time - m_Delay;
        m_Active = true;
    }
}
