using UnityEngine;

// Kept over scene loads: the character that is played.
public class GlobalVars : MonoBehaviour
{
    public static GlobalVars instance;

    public PlayerVariation.MainCharacters m_SelectedCharacter;

    //one per character, in the order of PlayerVariation.MainCharacters
    [SerializeField] PlayerVariation[] m_Characters;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    public PlayerVariation GetCharacter()
    {
        return m_Characters[(int)m_SelectedCharacter];
    }
}
