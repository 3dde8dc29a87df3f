/*
 * Places copies of one prefab as children along the world X axis, each a random gap after the
 * previous one, at the generator's Y and Z.
 */
using UnityEngine;

public class PrefabGenerator : MonoBehaviour
{
    public GameObject prefabToCreate;
    public float dstTotale; // Distance totale
    public float minSpacing; // Espacement minimum entre les objets
    public float maxSpacing; // Espacement maximum entre les objets
    public float averageSpacing;

    private float lastX;

    public void GeneratePrefabs()
    {
        lastX = 0;
        if(averageSpacing != 0)
        {
            // averageSpacing only sets the count, for example 100 / 15 gives 6 objects; the real
            // gaps come from minSpacing and maxSpacing.
            int nbAPlacer = (int)(dstTotale / averageSpacing);
            for (int i = 0; i < nbAPlacer; i++)
            {
                // Each gap is minSpacing plus a random extra of up to maxSpacing minus minSpacing.
                float spacing = Random.Range(0f, maxSpacing - minSpacing);
                GameObject obj = Instantiate(prefabToCreate, this.transform);
                // lastX starts at 0 in world space, so placement ignores the generator's own X
                // position.
                obj.transform.position = new Vector3(lastX + minSpacing + spacing, this.transform.position.y, this.transform.position.z);
                lastX = lastX + minSpacing + spacing;
            }
        }
    }
}
