/*
 * Joins the Photon room named RoomName when the room is joinable and its course is allowed,
 * otherwise it opens the buy or invite panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomJoiner : MonoBehaviour {
    public string RoomName;
    public Image icone;
    public Button bouton;
    public Text texte;
    public Sprite track;
    public Sprite steeple;
    public Sprite trail;
    public Sprite castle;
    public Sprite space;
    public Sprite transparent;

    public bool is_joinable;

    public void Join() {
        Debug.Log("RoomName :" + RoomName);
        if(is_joinable == false) {
            return;
        }
        string[] unRoom = RoomName.Split(';');
        // The name is ';'-separated; for example "Track;100;x" gives "Track100", which may be
        // joined without multiplayerOk.
        string courseDiff = unRoom[0] + unRoom[1];
        if (courseDiff.Equals("Track100") || Preferences.multiplayerOk()) {
            // Level type and distance are copied only when the name has at least three fields.
            if (unRoom.Length >= 3) {
                Preferences.Instance.levelType = unRoom[0];
                Preferences.Instance.levelDistance = unRoom[1];
            }
            PhotonNetwork.JoinRoom(RoomName);
        } else {
            GameObject.Find("Interface").GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
        }
    }

}
