/*
 * Puts the given sprite on the first active SpriteRenderer found on this object or its children.
 */
using UnityEngine;

public class EnemiesKilledDisplayItem : MonoBehaviour
{
    public void Display(Sprite sprite)
    {
        GetComponentInChildren<SpriteRenderer>().sprite = sprite;
    }
}
