/*
 * Scores hits from an object made by the racer named in createur. The creator's own copy awards a
 * point when it strikes another racer. In multiplayer, a local player struck by someone else's
 * object tells the other clients through an RPC. Each of these outcomes is counted at most once
 * per object, by its own flag.
 */
using UnityEngine;

public class impactPetard : Photon.PunBehaviour {
    public bool impactPositif;
    public bool impactPositif2;
    public string createur;
    // Use this for initialization (at once: the explosion can touch a racer before a Start)
    void Awake () {
        impactPositif = false;
    }

    void OnCollisionEnter(Collision C)
    {
        if(C.gameObject.tag == "OtherPlayers")
        {
            if (GameObject.Find("Parametres").GetComponent<Niveau>().depart_donne) {
                // In solo any hit counts; in multiplayer only the copy whose createur matches the
                // local nickname awards the point.
                if(!RetainedUserPicksScript.Instance.multiplayerGame || PhotonNetwork.player.NickName.Equals(createur))
                {
                    if (!impactPositif)
                    {
                        GameObject.Find("Parametres").GetComponent<Niveau>().Cmd_commentaireNiveau("You got 1 extra point !");
                        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().nbImpactPetard++;
                    }
                    impactPositif = true;
                }
            }
        }

        // Runs when the local player is hit by another racer's object after the start, sending the
        // creator and the local nickname to the other clients.
        if (RetainedUserPicksScript.Instance.multiplayerGame && C.gameObject.tag == "Player")
        {
            if (GameObject.Find("Parametres").GetComponent<Niveau>().depart_donne && !createur.Equals(PhotonNetwork.player.NickName))
            {
                if (!impactPositif2)
                {
                    GameObject.Find("PUNManager").GetComponent<PhotonView>().RPC("impactPositifPetard", PhotonTargets.Others, createur, PhotonNetwork.player.NickName);
                }
                
                impactPositif2 = true;
            }
        }
    }
}
