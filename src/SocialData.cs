/// <summary>
/// Serializable flag stored in social.dat: whether the social connection is on.
/// </summary>
[System.Serializable]
public class SocialData
{
	public bool isConnected;
}
