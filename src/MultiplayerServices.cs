using GooglePlayGames;

/// <summary>
/// The online service's room, as the menu entered it.
/// </summary>
public class MultiplayerServices
{
	[System.NonSerialized]
	private static MultiplayerServices istanza;

	public static MultiplayerServices getInstance()
	{
		if (istanza == null) istanza = new MultiplayerServices();
		return istanza;
	}

	public void leaveRoom()
	{
		PlayGamesPlatform.Instance.RealTime.LeaveRoom();
	}
}
