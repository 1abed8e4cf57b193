/// <summary>
/// Sender while this player chooses, Receiver while it waits for the other player's choice.
/// </summary>
public enum NetworkState
{
    Sender,
    Receiver
}
