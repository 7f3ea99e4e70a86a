/*
 * Destroys its own GameObject when another component calls Trigger.
 */
using UnityEngine;

public class Destroy : MonoBehaviour
{
    public void Trigger()
    {
        Destroy(gameObject);
    }
}
