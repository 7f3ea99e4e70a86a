/*
 * Launches a blood drop along its up direction at a random speed. On Land, its visual child stays
 * behind as a random background splotch with the spawn rotation, and the moving object is
 * destroyed. Land relies on the rotation that Start stores.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class AddForceOnSpawn : MonoBehaviour
{
    [SerializeField]
    private Vector2 m_Speed;
    [SerializeField]
    private Transform m_VisualPosition;
    [SerializeField]
    private Sprite[] m_Splotches;
    private Quaternion m_OriginalRotation;

    // Use this for initialization
    void Start()
    {
        // The force is applied while transform.up still has the spawn rotation, before the reset
        // below. m_Speed holds the minimum in x and the maximum in y.
        GetComponent<Rigidbody2D>().AddForce(transform.up * Random.Range(m_Speed.x, m_Speed.y));
        m_OriginalRotation = transform.rotation;
        transform.rotation = Quaternion.identity;
    }

    public void Land()
    {
        // Unparenting keeps the splotch alive when gameObject is destroyed at the end of this
        // method.
        m_VisualPosition.parent = null;
        m_VisualPosition.rotation = m_OriginalRotation;
        var sr = m_VisualPosition.gameObject.GetComponent<SpriteRenderer>();
        SFX.instance.PlayEffect(SFX.SFXTypes.BloodDrip);
        sr.sprite = m_Splotches[Random.Range(0, m_Splotches.Length)];
        sr.sortingLayerName = "Background";
        sr.sortingOrder = -50;
        Destroy(gameObject);
    }
}
