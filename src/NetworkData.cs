using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System;

/// <summary>
/// Network data that need to be stored consistently.
/// </summary>
[Serializable]
public class NetworkData
{
    #region Attributes

    /// <summary>
    /// ID of the room
    /// </summary>
    public int roomID;

    /// <summary>
    /// ID of the player
    /// </summary>
    public int playerID;

    /// <summary>
    /// Is this player the first one?
    /// </summary>
    public bool isFirstPlayer;

    /// <summary>
    /// The random seed.
    /// </summary>
    public int seed;

    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="NetworkData"/> class.
    /// </summary>
    /// <param name="roomIDValue">Room identifier value.</param>
    /// <param name="playerIDValue">Player identifier value.</param>
    /// <param name="isFirstPlayerValue">If set to <c>true</c> is first player value.</param>
    public NetworkData(
        int roomIDValue,
        int playerIDValue,
        bool isFirstPlayerValue)
    {
        roomID = roomIDValue;
        playerID = playerIDValue;
        isFirstPlayer = isFirstPlayerValue;
        // This constructor leaves the seed at 0; callers set it afterwards when they need it.
        seed = 0;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NetworkData"/> class.
    /// </summary>
    /// <param name="instance">Instance.</param>
    public NetworkData(
        AsynchronousNetworkManager instance)
    {
        this.roomID = instance.roomID;
        this.playerID = instance.playerID;
        this.isFirstPlayer = instance.isFirstPlayer;
        this.seed = instance.seed;
    }

    #endregion
}
