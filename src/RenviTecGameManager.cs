/*
 * Keeps a single game manager that owns the PlayerInfo. The instance getter finds or creates the
 * object, and Awake destroys duplicates before they create their own PlayerInfo. The player
 * property therefore always comes from the kept instance, and it is null until that instance's
 * Awake runs.
 */
using UnityEngine;

public class RenviTecGameManager : MonoBehaviour
{
    private static RenviTecGameManager m_instance;
    
    private PlayerInfo m_player;
    
    public static RenviTecGameManager instance
    {
        get 
        {
            if(m_instance == null)
            {
                m_instance = FindObjectOfType<RenviTecGameManager>();
                if(m_instance == null)
                {
                    m_instance = new GameObject("[GAME_MANAGER]").AddComponent<RenviTecGameManager>();
                }
            }
            
            return m_instance;
        }
    }
    
    private void Awake()
    {
        if (m_instance == null)
        {
            m_instance = this;
        }
        else if(m_instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        
        m_player = new PlayerInfo();
    }

    public PlayerInfo player
    {
        get { return m_player; }
    }
}
