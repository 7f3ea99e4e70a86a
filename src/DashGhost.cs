/*
 * Places an afterimage along a dash path, gives it a sprite and starts its animation.
 */
using UnityEngine;

public class DashGhost : MonoBehaviour
{
    private SpriteRenderer sr;
    private Animator anim;

    // Use this for initialization
    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        anim = GetComponent<Animator>();

    }

    public void SetDashGhost(int index, int total, Vector3 startPos, Vector3 endPos, Sprite sprite)
    {
        // With total 5, index 1 lands at the start, 3 halfway and 5 at the end. InverseLerp
        // clamps, so index 0 also lands at the start.
        var middleRatio = Mathf.InverseLerp(1, total, index);
        transform.position = Vector3.Lerp(startPos, endPos, middleRatio);
        sr.sprite = sprite;
        anim.SetTrigger("Trigger");
    }
}
