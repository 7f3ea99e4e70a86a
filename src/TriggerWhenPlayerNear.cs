using UnityEngine;

// Fires Triggered once, the first time the player comes within the trigger distance.
public class TriggerWhenPlayerNear : MonoBehaviour
{
    [SerializeField]
    private float m_TriggerDistance;

    private float m_SqrTrigDist;
    private bool m_Triggered;

    protected virtual void Start()
    {
        m_SqrTrigDist = m_TriggerDistance * m_TriggerDistance;
    }

    void Update()
    {
        if (!m_Triggered && (transform.position - PublicVars.instance.Player.position).sqrMagnitude < m_SqrTrigDist)
        {
            Triggered();
        }
    }

    protected virtual void Triggered()
    {
        m_Triggered = true;
        Destroy(gameObject);
    }
}
