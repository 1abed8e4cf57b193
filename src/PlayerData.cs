using UnityEngine;

/// <summary>
/// Checkpoints of the game (declared for the build; its behaviour comes with the choice scene).
/// </summary>
public class PlayerData : MonoBehaviour
{
    private static PlayerData _instance;

    public static PlayerData instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PlayerData>();

                if (_instance == null)
                    _instance = new GameObject("[PLAYER_DATA]").AddComponent<PlayerData>();
            }
            return _instance;
        }
    }

    public string checkpointToLoad;

    public void createCheckpointAtTheEndOfTurn(string name)
    {
    }

    public void setLastCheckpoint(string name)
    {
    }
}
