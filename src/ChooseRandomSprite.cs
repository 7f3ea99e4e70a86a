/*
 * Picks a random sprite at start and again each time R is pressed. The sprite array must not be
 * empty, or the indexing throws.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class ChooseRandomSprite : MonoBehaviour
{
    [SerializeField]
    private Sprite[] m_PossibleSprites;
    private SpriteRenderer m_SpriteRenderer;

    // Use this for initialization
    void Start()
    {
        m_SpriteRenderer = GetComponent<SpriteRenderer>();
        // The integer form of Random.Range excludes its maximum, so the index always falls between
        // 0 and Length - 1.
        m_SpriteRenderer.sprite = m_PossibleSprites[Random.Range(0, m_PossibleSprites.Length)];
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            m_SpriteRenderer.sprite = m_PossibleSprites[Random.Range(0, m_PossibleSprites.Length)];
        }
    }
}
