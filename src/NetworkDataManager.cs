/*
 * Stores the network manager's room ID, player ID, first-player flag and seed, and the server URL,
 * as text files under Application.persistentDataPath, and reads them back into the managers. save
 * and load share one pipe-separated line, so the four fields must stay in the same order on both
 * sides.
 */
using UnityEngine;
using System;
using System.IO;

/// <summary>
/// Network data manager.
/// </summary>
public class NetworkDataManager : MonoBehaviour
{
    #region Private attributes

    private static NetworkDataManager _instance;

    #endregion

    #region

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
    public static NetworkDataManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<NetworkDataManager>();
                if (_instance == null)
                {
                    _instance = new GameObject("[NETWORK_MANAGER]").AddComponent<NetworkDataManager>();
                }
            }
            return _instance;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Initialization.
    /// </summary>
    private void Awake()
    {
        if(_instance == null)
        {
            _instance = this;
        }
        else if(_instance != this)
        {
            // A second copy destroys its own object, so only the first instance lives on across
            // scene loads.
            DestroyImmediate(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Saves the player id.
    /// </summary>
    public void save()
    {
        NetworkData data = new NetworkData(AsynchronousNetworkManager.instance);
        // For room 12, player 7, first player and seed 345 the file holds "12|7|True|345"; bool
        // writes "True", which bool.TryParse in load accepts.
        File.WriteAllText(Application.persistentDataPath+"/networkData.dat",
            data.roomID + "|" + data.playerID + "|" + data.isFirstPlayer + "|" + data.seed);
    }

    /// <summary>
    /// Loads the network data.
    /// </summary>
    public void load()
    {
        if(File.Exists(Application.persistentDataPath+"/networkData.dat"))
        {
            string[] parts = File.ReadAllText(Application.persistentDataPath+"/networkData.dat").Split('|');
            int roomID;
            int playerID;
            bool isFirstPlayer;
            int seed;
            // A file without exactly four parsable fields is ignored, and the manager keeps its
            // current values.
            if(parts.Length == 4
                && int.TryParse(parts[0], out roomID)
                && int.TryParse(parts[1], out playerID)
                && bool.TryParse(parts[2], out isFirstPlayer)
                && int.TryParse(parts[3], out seed))
            {
                // The three-argument constructor sets seed to 0, so the parsed seed is assigned
                // afterwards.
                NetworkData data = new NetworkData(roomID, playerID, isFirstPlayer);
                data.seed = seed;
                AsynchronousNetworkManager.instance.loadData(data);
            }
        }
    }

    /// <summary>
    /// Saves the server ip.
    /// </summary>
    public void saveServerURL()
    {
        File.WriteAllText(Application.persistentDataPath+"/server.dat", ValuesManager.instance.serverURL);
    }

    /// <summary>
    /// Loads the server URL.
    /// </summary>
    public void loadServerURL()
    {
        if(File.Exists(Application.persistentDataPath+"/server.dat"))
        {
            // The whole file content becomes the URL, with nothing trimmed.
            ValuesManager.instance.serverURL = File.ReadAllText(Application.persistentDataPath+"/server.dat");
        }
    }

    #endregion
}
