/// <summary>
/// What the multiplayer lobby tells the menu while it connects and finds a room.
/// </summary>
public interface MPLobbyListener
{
    void SetLobbyStatusMessage(string message);
    void HideLobby();
}
