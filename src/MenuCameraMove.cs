/*
 * Moves the camera from its current position to a chosen target over a time set by distance and
 * speed, easing the motion through an animation curve and playing a sound each time a move starts.
 */
using UnityEngine;

public class MenuCameraMove : MonoBehaviour {

    private Vector3 m_Target;
    private Vector3 m_Origin;

    [SerializeField]
    private AnimationCurve m_MoveSmooth;

    [SerializeField]
    private float m_Speed;

    private float m_StartTime;
    private float m_EndTime;

    private float m_Ratio;

    [SerializeField]
    private AudioClip m_MoveSFX;
    private AudioSource m_Audio;

    void Start () {
        m_Audio = GetComponent<AudioSource>();
        m_Origin = transform.position;
        m_Target = transform.position;
    }
	
	void Update () {
        m_Ratio = Mathf.InverseLerp(m_StartTime, m_EndTime, Time.time);

        m_Ratio = m_MoveSmooth.Evaluate(m_Ratio);

        transform.position = Vector3.Lerp(m_Origin, m_Target, m_Ratio);
    }

    public void MoveToPosition(Transform target)
    {
        m_Origin = transform.position;
        m_Target = target.position;
        m_StartTime = Time.time;
        // Duration is distance over speed: 10 units at speed 5 takes 2 seconds.
        m_EndTime = m_StartTime + (m_Origin - m_Target).magnitude / m_Speed;

        m_Audio.PlayOneShot(m_MoveSFX);
    }
}
