/*
 * Lazily created holder that keeps the player's character, difficulty and multiplayer choice for
 * other scripts; its fields stay 0 or false until set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class RetainedUserPicksScript {

    public int carSelected;  // selection du personnage
    public int diffSelected;   // niveau de difficulté personnalisé
    public bool multiplayerGame;

    private static RetainedUserPicksScript _instance;

    private RetainedUserPicksScript() {

    }

    public static RetainedUserPicksScript Instance {
        get {
            if (_instance == null) {
                _instance = new RetainedUserPicksScript();
            }
            return _instance;
        }
    }
}
