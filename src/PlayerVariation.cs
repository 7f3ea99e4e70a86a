/*
 * Per-character settings with no behaviour: an animator override, a frenzy interval multiplier, a
 * frenzy bullet prefab and two flags.
 */
using UnityEngine;

public class PlayerVariation : MonoBehaviour
{


    public enum MainCharacters
    {
        Explodo,
        Penny,
        Manwell,
        Brutine
    }

    public AnimatorOverrideController m_AnimatorOverride;
    public float m_FrenzyIntervalMult;
    public GameObject m_FrenzyBullet;

    public bool Penetrate;

    public bool Explode;

    
}
