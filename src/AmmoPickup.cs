/*
 * When the player comes within the trigger distance, adds ammo, detaches and activates a pickup
 * effect object, and destroys the pickup.
 */
using UnityEngine;

public class AmmoPickup : MonoBehaviour
{
    [SerializeField]
    private float m_TriggerDistance;

    private float m_SqrTrigDist;
    [SerializeField]
    private int m_AmmoAmount;
    [SerializeField]
    private GameObject m_PickUpSpawn;

    void Start() {
        // Squared once so that Update can compare squared distances without a square root every
        // frame.
        m_SqrTrigDist = m_TriggerDistance * m_TriggerDistance;
    }

    // Update is called once per frame
    void Update()
    {
        if ((transform.position - PublicVars.instance.Player.position).sqrMagnitude < m_SqrTrigDist)
        {
            PublicVars.instance.PlayerAim.AddAmmo(m_AmmoAmount);
            // Detached first so the effect survives the Destroy below.
            m_PickUpSpawn.transform.parent = null;
            m_PickUpSpawn.SetActive(true);
            Destroy(gameObject);
        }
    }
}
