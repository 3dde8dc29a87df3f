using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// The multiplayer part of the main menu, on "Interface" beside NavigationMenuPrincipal: connects to
/// Photon under the player's name, lists the lobby's rooms in the rooms panel's RoomJoiner entries,
/// creates or joins a room named "levelType;levelDistance;start;creator" (start in UTC seconds, the
/// room's start delay after its creation), gives the player a free spawn slot, its character and
/// fitness level, then loads the level.
/// </summary>
public class PUNMenu : Photon.PunBehaviour
{
    public int delaiDepart = 60;

    public void EnteredNickname()
    {
        GetComponent<NavigationMenuPrincipal>().SetLobbyStatusMessage("Connecting...");
        PhotonNetwork.playerName = Preferences.Instance.playerName;
        PhotonNetwork.ConnectUsingSettings("1.0");
    }

    public override void OnJoinedLobby()
    {
        GetComponent<NavigationMenuPrincipal>().HideLobby();
        GetComponent<MenuControl>().showMultiplayerRoomsPanel();
    }

    // Une entrée par salon, dans l'ordre de la liste ; les entrées en trop restent vides.
    public override void OnReceivedRoomListUpdate()
    {
        RoomInfo[] salons = PhotonNetwork.GetRoomList();
        RoomJoiner[] entrees = GetComponent<MenuControl>().multiplayerRoomsPanel.GetComponentsInChildren<RoomJoiner>(true);
        for (int i = 0; i < entrees.Length; i++)
        {
            RoomJoiner e = entrees[i];
            string[] champs = i < salons.Length ? salons[i].Name.Split(';') : new string[0];
            long reste = champs.Length > 3 ? long.Parse(champs[2]) - maintenant() : 0;
            e.RoomName = i < salons.Length ? salons[i].Name : string.Empty;
            e.is_joinable = reste > 0 && salons[i].IsOpen && salons[i].PlayerCount < salons[i].MaxPlayers;
            e.bouton.interactable = e.is_joinable;
            e.icone.sprite = champs.Length > 3 ? icone(e, champs[0]) : e.transparent;
            e.texte.text = champs.Length < 4 ? string.Empty : champs[0] + " " + champs[1] + " m - " + champs[3] + " - " + salons[i].PlayerCount + "/" + salons[i].MaxPlayers
                + (reste > 0 ? " - start in " + (reste + 59) / 60 + " min" : " - started");
        }
    }

    static Sprite icone(RoomJoiner e, string levelType)
    {
        switch (levelType)
        {
            case "Track": return e.track;
            case "Steeple": return e.steeple;
            case "Trail": return e.trail;
            case "Castle": return e.castle;
            case "Space": return e.space;
        }
        return e.transparent;
    }

    static long maintenant() { return System.DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerSecond; }

    public void CreateGame()
    {
        GetComponent<NavigationMenuPrincipal>().SetLobbyStatusMessage("Creating room...");
        string nom = Preferences.Instance.levelType + ";" + Preferences.Instance.levelDistance + ";" + (maintenant() + delaiDepart) + ";" + PhotonNetwork.playerName;
        PhotonNetwork.CreateRoom(nom, new RoomOptions { MaxPlayers = 6 }, null);
    }

    // Créateur ou non : le premier emplacement libre, puis le niveau du salon.
    public override void OnJoinedRoom()
    {
        int spawn = 0;
        while (System.Array.Exists(PhotonNetwork.playerList, p => p != PhotonNetwork.player && Equals(p.CustomProperties["spawn"], spawn)))
            spawn++;
        PhotonNetwork.player.SetCustomProperties(new Hashtable { { "spawn", spawn }, { "character", Preferences.Instance.joueurChoisi }, { "fitlev", PlayerPrefs.GetInt("FitnessLevel", 3) } });
        GetComponent<NavigationMenuPrincipal>().SetLobbyStatusMessage("Loading " + Preferences.Instance.levelType + " " + Preferences.Instance.levelDistance + "...");
        GetComponent<MenuControl>().showLoadingGamePanel();
        PhotonNetwork.LoadLevel(Preferences.Instance.levelType + Preferences.Instance.levelDistance);
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        GetComponent<NavigationMenuPrincipal>().SetLobbyStatusMessage("Unable to join the room: " + codeAndMsg[1]);
    }

    public void multiplayerCharacterUpdate()
    {
        PhotonNetwork.player.SetCustomProperties(new Hashtable { { "character", Preferences.Instance.joueurChoisi } });
    }

    public void onSet1MinStart()
    {
        delaiDepart = 60;
        GetComponent<MenuControl>().afficheInfo("The race will start 1 min after the room is created");
    }

    public void onSet5MinStart()
    {
        delaiDepart = 300;
        GetComponent<MenuControl>().afficheInfo("The race will start 5 min after the room is created");
    }
}
