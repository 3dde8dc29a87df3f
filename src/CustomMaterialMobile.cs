/*
 * At Start, puts mat into slot index of this object's renderer and keeps the other materials.
 */
using UnityEngine;
/// <summary>
/// Change la texture des Haies
/// </summary>
public class CustomMaterialMobile : MonoBehaviour {
    private Renderer rend;
    public Material mat;
    public int index;
    private bool done = false;

	// Use this for initialization
	void Start () {
        rend = GetComponent<Renderer>();
        // If index is outside the array, every slot keeps its current material.
        var materialTab = new Material[rend.materials.Length];
        for (int i = 0; i < materialTab.Length; i++)
        {
            if (i == index)
                materialTab[i] = mat;
            else
                materialTab[i] = rend.materials[i];
        }

        rend.materials = materialTab;
    }
}
