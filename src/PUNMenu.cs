using UnityEngine;

/// <summary>
/// The multiplayer part of the main menu, on "Interface" beside NavigationMenuPrincipal.
/// </summary>
public class PUNMenu : Photon.PunBehaviour
{
    public void EnteredNickname()
    {
    }

    public void CreateGame()
    {
    }

    public void multiplayerCharacterUpdate()
    {
    }

    public void onSet1MinStart()
    {
    }

    public void onSet5MinStart()
    {
    }
}
