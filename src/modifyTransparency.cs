using UnityEngine;
using UnityEngine.UI;
public class modifyTransparency : MonoBehaviour
{

    public float alpha;


    // Start is called before the first frame update
    void Start()
    {
        // Keeps the image's existing RGB and replaces only alpha, which Unity reads in the 0 to 1
        // range.
        GetComponent<Image>().color = new Color(GetComponent<Image>().color.r, GetComponent<Image>().color.g, GetComponent<Image>().color.b, alpha);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
