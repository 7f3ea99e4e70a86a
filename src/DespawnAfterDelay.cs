/*
 * Registers the object with the decal manager on start. After m_Delay seconds, it unregisters the
 * object and destroys it, so the manager's entry lasts exactly as long as the object.
 */
using UnityEngine;

public class DespawnAfterDelay : MonoBehaviour
{
    float m_SpawnTime;
    [SerializeField]
    private float m_Delay;

    // Use this for initialization
    void Start()
    {
        m_SpawnTime = Time.time;
        PublicVars.instance.DecalManager.AddDecal(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time > m_SpawnTime + m_Delay)
        {
            PublicVars.instance.DecalManager.RemoveDecal(gameObject);
            Destroy(gameObject);
        }
    }
}
