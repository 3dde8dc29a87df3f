using UnityEngine;

public class InfoStartButton : MonoBehaviour {

    // Use this for initialization
    void Start()
    {
    }

    public void onSetInfo1Min()
    {
        // Requires an active object named "Interface" that has a PUNMenu. Otherwise this throws.
        GameObject.Find("Interface").GetComponent<PUNMenu>().onSet1MinStart();
    }

    public void onSetInfo5Min()
    {
        GameObject.Find("Interface").GetComponent<PUNMenu>().onSet5MinStart();
    }

    // Update is called once per frame
    void Update()
    {
    }

}
