/*
 * Recycles enemy projectiles in four free lists, one per non-player type. GetProj pops the first
 * free projectile and reactivates it. When the list is empty, it instantiates that type's prefab
 * under its container and calls Init. Projectile.Despawn returns a projectile through AddProj and
 * then deactivates it. Player-type projectiles are not pooled: AddProj ignores them and GetProj
 * returns null.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProjectilePool : MonoBehaviour
{
    [SerializeField]
    GameObject m_SelfAimedReg;
    [SerializeField]
    GameObject m_SelfAimedHeat;
    [SerializeField]
    GameObject m_SelfPropelledReg;
    [SerializeField]
    GameObject m_SelfPropelledHeat;

    [SerializeField]
    Transform m_SelfAimedRegContainer;
    [SerializeField]
    Transform m_SelfAimedHeatContainer;
    [SerializeField]
    Transform m_SelfPropelledRegContainer;
    [SerializeField]
    Transform m_SelfPropelledHeatContainer;


    [SerializeField]
    int mProjectileStartingAmount;

    //Lists for the type of projectiles we can create
    [SerializeField] List<Projectile> m_SelfAimedRegList = new List<Projectile>();
    /// <summary>
    /// Serialized, so entries assigned in the inspector are available before any projectile is
    /// created; index 0 is the next one handed out.
    /// </summary>
    [SerializeField] List<Projectile> m_SelfAimedHeatList = new List<Projectile>();
    [SerializeField] List<Projectile> m_SelfPropelledRegList = new List<Projectile>();
    [SerializeField] List<Projectile> m_SelfPropelledHeatList = new List<Projectile>();


    // Start is called before the first frame update
    void Start()
    {


    }

    // Update is called once per frame
    void Update()
    {

    }


    /// <summary>
    /// There is no duplicate check: a projectile added twice is listed twice and can be handed out
    /// twice.
    /// </summary>
    public void AddProj(Projectile.ProjTypes type, Projectile proj)
    {
        switch (type)
        {
            // Player bullets are destroyed rather than pooled, so nothing is stored.
            case Projectile.ProjTypes.player:
                break;

            case Projectile.ProjTypes.selfAimReg:
                m_SelfAimedRegList.Add(proj);
                break;
            case Projectile.ProjTypes.selfAimHeat:

                m_SelfAimedHeatList.Add(proj);
                break;
            case Projectile.ProjTypes.selfPropReg:

                m_SelfPropelledRegList.Add(proj);
                break;
            case Projectile.ProjTypes.selfPropHeat:

                m_SelfPropelledHeatList.Add(proj);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Each of these reports whether a free projectile of its type exists, meaning GetProj would
    /// reuse one rather than instantiate.
    /// </summary>
    public bool CheckSelfAimReg()
    {
        return (m_SelfAimedRegList.Count > 0);
    }

    public bool CheckSelfAimHeat()
    {
        return (m_SelfAimedHeatList.Count > 0);
    }

    public bool CheckSelfPropReg()
    {
        return (m_SelfPropelledRegList.Count > 0);
    }

    public bool CheckSelfPropHeat()
    {
        return (m_SelfPropelledHeatList.Count > 0);
    }

    public Projectile GetProj(Projectile.ProjTypes type)
    {
        switch (type)
        {
            case Projectile.ProjTypes.player:
                break;

            case Projectile.ProjTypes.selfAimReg:

                if (m_SelfAimedRegList.Count > 0)
                {
                    Projectile p = m_SelfAimedRegList[0];
                    // Reactivated before removal so the caller receives an active object; its
                    // Start does not run again.
                    p.gameObject.SetActive(true);
                    m_SelfAimedRegList.Remove(p);
                    return p;
                } else
                {
                    // An empty list means a new instance, parented to the type's container and
                    // initialized before return; it joins the list only when it despawns.
                    GameObject g = Instantiate(m_SelfAimedReg);
                    g.transform.parent = m_SelfAimedRegContainer;
                    Projectile temp = g.GetComponent<Projectile>();
                    // Init caches the trail and player that Fire needs.
                    temp.Init();

                    return g.GetComponent<Projectile>();
                }


            case Projectile.ProjTypes.selfAimHeat:
                if (m_SelfAimedHeatList.Count > 0)
                {
                    Projectile p = m_SelfAimedHeatList[0];
                    p.gameObject.SetActive(true);
                    m_SelfAimedHeatList.Remove(p);
                    return p;
                }
                else
                {
                    GameObject g = Instantiate(m_SelfAimedHeat);
                    g.transform.parent = m_SelfAimedHeatContainer;
                    Projectile temp = g.GetComponent<Projectile>();
                    temp.Init();
                    return g.GetComponent<Projectile>();
                }

            case Projectile.ProjTypes.selfPropReg:
                if (m_SelfPropelledRegList.Count > 0)
                {
                    Projectile p = m_SelfPropelledRegList[0];
                    p.gameObject.SetActive(true);
                    m_SelfPropelledRegList.Remove(p);
                    return p;
                }
                else
                {
                    GameObject g = Instantiate(m_SelfPropelledReg);
                    g.transform.parent = m_SelfPropelledRegContainer;
                    Projectile temp = g.GetComponent<Projectile>();
                    temp.Init();
                    return g.GetComponent<Projectile>();
                }
            case Projectile.ProjTypes.selfPropHeat:
                if (m_SelfPropelledHeatList.Count > 0)
                {
                    Projectile p = m_SelfPropelledHeatList[0];
                    p.gameObject.SetActive(true);
                    m_SelfPropelledHeatList.Remove(p);
                    return p;
                }
                else
                {
                    GameObject g = Instantiate(m_SelfPropelledHeat);
                    g.transform.parent = m_SelfPropelledHeatContainer;
                    Projectile temp = g.GetComponent<Projectile>();
                    temp.Init();

                    return g.GetComponent<Projectile>();
                }
            default:
                break;
        }
        // Reached for the player type.
        return null;
    }

    /// <summary>
    /// Unlike GetProj, these leave the projectile inactive and never create one; an empty list
    /// makes the indexer throw ArgumentOutOfRangeException.
    /// </summary>
    public Projectile GetSelfAimHeat()
    {
        Projectile temp = m_SelfAimedHeatList[0];
        m_SelfAimedHeatList.RemoveAt(0);
        return temp;
    }

    public Projectile GetSelfPropReg()
    {
        Projectile temp = m_SelfPropelledRegList[0];
        m_SelfPropelledRegList.RemoveAt(0);
        return temp;
    }

    public Projectile GetSelfPropHeat()
    {
        Projectile temp = m_SelfPropelledHeatList[0];
        m_SelfPropelledHeatList.RemoveAt(0);
        return temp;
    }
}
