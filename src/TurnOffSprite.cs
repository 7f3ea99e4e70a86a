/*
 * Hides this object's sprite when play starts, so it shows only while editing.
 */
using UnityEngine;


[RequireComponent(typeof(SpriteRenderer))]
public class TurnOffSprite : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        GetComponent<SpriteRenderer>().enabled = false;
    }
}
