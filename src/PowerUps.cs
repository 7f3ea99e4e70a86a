/*
 * Keeps an on/off flag and a feat counter for each type. Every feat shows the type's name as a
 * popup and, once the count reaches m_FeatsToActivate, turns the type on. ResetPopupCounter zeroes
 * the count but leaves an active type on. PENNY instead comes from the selected character in
 * Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerUps : MonoBehaviour
{
    public enum Types
    {
        QUICK_DRAW,
        STATUE,
        FAT_DASH,
        NO_REST,
        DASH_OVERSHOOT,
        BOSS_DASH,
        PENNY
    }

    //how many feats of a kind activate its power-up
    [SerializeField] int m_FeatsToActivate;
    [SerializeField] GameObject m_Popup;

    public Dictionary<Types, bool> PowerUpActive = new Dictionary<Types, bool>();
    Dictionary<Types, int> m_PopupCounters = new Dictionary<Types, int>();

    void Awake()
    {
        // Every enum value gets a key in both dictionaries, so the indexers elsewhere never meet a
        // missing key.
        foreach (Types type in System.Enum.GetValues(typeof(Types)))
        {
            PowerUpActive[type] = false;
            m_PopupCounters[type] = 0;
        }
    }

    void Start()
    {
        PowerUpActive[Types.PENNY] = GlobalVars.instance.GetCharacter().Penetrate;
    }

    public void IncrementPopupCounter(Types type, Vector3 position)
    {
        m_PopupCounters[type]++;
        GameObject popup = Instantiate(m_Popup, position, Quaternion.identity);
        // Underscores become spaces, so QUICK_DRAW shows as "QUICK DRAW".
        popup.GetComponent<ScorePopup>().DisplayScore(type.ToString().Replace('_', ' '), false);

        if (m_PopupCounters[type] >= m_FeatsToActivate)
        {
            PowerUpActive[type] = true;
        }
    }

    public void ResetPopupCounter(Types type)
    {
        m_PopupCounters[type] = 0;
    }
}
