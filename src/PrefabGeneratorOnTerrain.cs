/*
 * Places prefabs from objets along the world X axis with random gaps and random scale, then drops
 * each one onto the first collider found straight below it.
 */
using UnityEngine;

public class PrefabGeneratorOnTerrain : MonoBehaviour
{
	public GameObject prefabToCreate;
	public float dstTotale; // Distance totale
	public float minSpacing; // Espacement minimum entre les objets
	public float maxSpacing; // Espacement maximum entre les objets
	public float averageSpacing;

	private float lastX;

	public GameObject[] objets;

	public float minScaleX;
	public float minScaleY;
	public float minScaleZ;
	public float maxScaleX;
	public float maxScaleY;
	public float maxScaleZ;

	void Start ()
	{
	}

	void Update ()
	{
	}

	public void GeneratePrefabs()
	{
		lastX = 0;
		if (averageSpacing != 0)
		{
			int nbAPlacer = (int)(dstTotale / averageSpacing);
			for (int i = 0; i < nbAPlacer; i++)
			{
				float spacing = Random.Range(0f, maxSpacing - minSpacing);
				// Cycles through the prefab list in order, so with 3 entries the objects use 0, 1,
				// 2, 0, 1 and so on; an empty list would make the modulo throw.
				GameObject obj = Instantiate(objets[i % objets.Length], this.transform);
				obj.transform.position = new Vector3(lastX + minSpacing + spacing, this.transform.position.y, this.transform.position.z);
				// Each axis is scaled independently, so objects can be stretched unevenly.
				obj.transform.localScale = new Vector3(Random.Range(minScaleX, maxScaleX), Random.Range(minScaleY, maxScaleY), Random.Range(minScaleZ, maxScaleZ));
				lastX = lastX + minSpacing + spacing;
                RaycastHit hit;
                // Casts downward from the placed point; with nothing below, the object stays at
                // the generator's height.
                if (Physics.Raycast(obj.transform.position, -Vector3.up, out hit))
                {
                    obj.transform.position = hit.point;
				}
			}
		}
	}
}
