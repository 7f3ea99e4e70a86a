/*
 * Reads left and right input each frame to build a clamped horizontal speed, hands it to the
 * sibling Gravity component, and flips the sprite to face the direction of motion.
 */
using UnityEngine;

public class Movement : MonoBehaviour {

    [SerializeField]
    private float m_MaxSpeed;
    [SerializeField]
    private float m_Acceleration;
    [SerializeField]
    private float m_BrakingFactor;
    private float m_Speed;

    [SerializeField]
    private SpriteRenderer m_Sprite;
    private bool m_FacingLeft;

    [SerializeField]
    private Animator m_Anim;

    private Gravity grav;

    public Animator Anim
    {
        get
        {
            return m_Anim;
        }
    }

    void Start()
    {
        grav = GetComponent<Gravity>();
    }
    
	void Update () {

        //move left or right
        if (Input.GetButton("Left"))
        {
            // Left wins when both buttons are held; speed changes by the acceleration per second.
            m_Speed = m_Speed - m_Acceleration * Time.deltaTime;
        }
        else if (Input.GetButton("Right"))
        {
            m_Speed = m_Speed + m_Acceleration * Time.deltaTime;
        }
        else
        {
            // Eases toward zero: with factor 5 and a 0.02 s frame, a speed of 10 becomes 9.
            m_Speed = Mathf.Lerp(m_Speed, 0, m_BrakingFactor * Time.deltaTime);
        }

        //max speed
        m_Speed = Mathf.Clamp(m_Speed, -m_MaxSpeed, m_MaxSpeed);

        grav.TryHorizontalMovement(m_Speed);

        CalculateFacing();
	}

    public void ResetSpeed()
    {
        m_Speed = 0;
    }

    private void CalculateFacing()
    {
        // At zero speed neither branch runs, so the last facing is kept.
        if(m_Speed > 0 && m_FacingLeft)
        {
            m_FacingLeft = false;
            m_Sprite.flipX = false;
        }
        if(m_Speed < 0 && !m_FacingLeft)
        {
            m_FacingLeft = true;
            m_Sprite.flipX = true;
        }
    }
}
