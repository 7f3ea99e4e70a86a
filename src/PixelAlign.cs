/*
 * Snaps this object's position to a grid of m_PixelPerUnit steps per unit, either once at Start or
 * on every LateUpdate, reading from the parent's position when m_UseParent is set.
 */
using UnityEngine;

public class PixelAlign : MonoBehaviour
{
    [SerializeField] AlignTypes m_AlignType;
    enum AlignTypes { constant, onStart}
    [SerializeField] float m_PixelPerUnit = 16;
    [SerializeField] bool m_UseParent;
    Transform m_ToAlignTo;
    float m_RoundedX;
    float m_RoundedY;
    void Start()
    {
        if(m_UseParent) { m_ToAlignTo = transform.parent; }
        else { m_ToAlignTo = transform; }

        if (m_AlignType == AlignTypes.onStart) { Align(); }
    }
    void LateUpdate()
    {
        if (m_AlignType == AlignTypes.constant) { Align(); }
    }

    void Align()
    {
        // Example with 16 pixels per unit: x = 1.53 gives 24.48, which rounds to 24 and becomes
        // 1.5. The z value is left unchanged.
        m_RoundedX = Mathf.Round(m_ToAlignTo.position.x * m_PixelPerUnit) / m_PixelPerUnit;
        m_RoundedY = Mathf.Round(m_ToAlignTo.position.y * m_PixelPerUnit) / m_PixelPerUnit;

        transform.position = new Vector3(m_RoundedX, m_RoundedY, transform.position.z);
    }
}
