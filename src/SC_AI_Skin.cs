/*
 * On Start, dresses the character with a random look: one random child under each of the head and
 * upper-body groups is activated and the rest are hidden, and the chosen parts plus the pants each
 * get a random material from Li_materials.
 */
using UnityEngine;

 public class SC_AI_Skin : MonoBehaviour 
{
	public Material[] Li_materials;

	void Start () 
	{
		GenerateRandomSkin();
	}

	void Update () 
	{

	}

	public void GenerateRandomSkin()
	{
		//For the head
		Transform headpart = transform.Find("Liam").Find("Liam").Find("_Head");
		// Random.Range with int arguments excludes the maximum, so with three heads the index is
		// 0, 1 or 2.
		int chosenHeadIndex = Random.Range(0, headpart.childCount);
		for(int i=0; i < headpart.childCount; i++)
		{
		 	if(i == chosenHeadIndex)
			{
			headpart.GetChild(i).gameObject.SetActive(true);
			// Each part draws its own material index, so the head, upper body and pants can
			// differ.
			headpart.GetChild(i).GetComponent<SkinnedMeshRenderer>().sharedMaterial = Li_materials[Random.Range(0, Li_materials.Length)];
			}
		 else
			{
			headpart.GetChild(i).gameObject.SetActive(false);
			}
		}

		//For the Upper Body
		Transform upperbodypart = transform.Find("Liam").Find("Liam").Find("_UpperBody");
		// As for the head, exactly one upper body child is shown.
		int chosenUpperBodyIndex = Random.Range(0, upperbodypart.childCount);
		for(int i=0; i < upperbodypart.childCount; i++)
		{
		 	if(i == chosenUpperBodyIndex)
			{
			upperbodypart.GetChild(i).gameObject.SetActive(true);
			upperbodypart.GetChild(i).GetComponent<SkinnedMeshRenderer>().sharedMaterial = Li_materials[Random.Range(0, Li_materials.Length)];
			}
		 else
			{
			upperbodypart.GetChild(i).gameObject.SetActive(false);
			}
		}

		//For the Lower Body
		Transform lowerbodypart = transform.Find("Liam").Find("Liam").Find("_LowerBody").Find("Liam_Pants");
		lowerbodypart.GetComponent<SkinnedMeshRenderer>().sharedMaterial = Li_materials[Random.Range(0, Li_materials.Length)];
	}
}
