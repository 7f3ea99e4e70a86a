/*
 * Each frame, shows the one of several direction sprites whose sector contains the direction to
 * the player, so the object appears to look at them.
 */
using UnityEngine;

public class EyeFollow : MonoBehaviour {

    [SerializeField]
    Sprite[] m_PossibleSprites;
    Transform m_Target;
    SpriteRenderer sr;
    [SerializeField]
    float m_Angle;
    [SerializeField]
    float m_Ratio;
    [SerializeField]
    float m_IndexFloat;
    [SerializeField]
    int m_Index;

    void Start ()
    {
        sr = GetComponent<SpriteRenderer>();
        m_Target = PublicVars.instance.Player;
	}
	
	void Update ()
    {
        // Vector3.Angle gives 0 to 180 degrees from up; mirroring when the player is to the left
        // yields a full 0 to 360 clockwise angle.
        m_Angle = Vector3.Angle(Vector3.up, m_Target.position - transform.position);
        if (m_Target.position.x < transform.position.x)
        {
            m_Angle = 360 - m_Angle;
        }
        // Adding half a sector centres each sprite on its direction; with 8 sprites, 337.5 to 22.5
        // degrees maps to index 0.
        m_Angle += (360f / m_PossibleSprites.Length) / 2f;
        m_Angle = m_Angle % 360;
        // The modulo keeps the angle below 360, so the floored ratio times the count stays in 0 to
        // count minus 1.
        m_Ratio = Mathf.InverseLerp(0, 360, m_Angle);
        m_IndexFloat = m_Ratio * m_PossibleSprites.Length;
        m_Index = Mathf.FloorToInt(m_IndexFloat);
        sr.sprite = m_PossibleSprites[m_Index];
	}
}
