/*
 * Puts an image file on this object's renderer when a path is set and the pro version flag is on.
 * The path is relative to the parent folder of Application.dataPath. The bytes go into a static
 * array shared by every instance, and each Start overwrites it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;


public class LoadPngFromFile : MonoBehaviour
{


    public string path;
    static byte[] arr;
    Texture2D text;
    Renderer rend = null;

    void Start()
    {
        rend = GetComponent<Renderer>();
        if (path != string.Empty && Preferences.Instance.proVersion)
        {
            // ReadAllBytes throws if the file is missing or cannot be read.
            arr = File.ReadAllBytes(Directory.GetParent(Application.dataPath) + "/" + path);
            int h = 0;
            int w = 0;

            int h1 = (int)arr[20] * 26 + (int)arr[21] * 18 + (int)arr[22] * 10 + (int)arr[23];
            int w1 = (int)arr[16] * 26 + (int)arr[17] * 18 + (int)arr[18] * 10 + (int)arr[19];

            h = h1;
            w = w1;

            text = new Texture2D((int)w, (int)h);
            if (arr != null && arr.Length > 0)
            {
                // LoadImage replaces the texture's size and contents with the decoded image, so w
                // and h only set the size before decoding.
                text.LoadImage(arr);
                text.Apply();
                rend.material.mainTexture = text;
            }
        }
    }
}
