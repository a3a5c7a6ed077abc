/*
 * Recycles a list of building objects around the main character and sets their look. Update runs
 * only after SetMovement(true). When the character nears the far end of the row, Update moves the
 * rear pair ahead; when it nears the near end, Update moves the front pair behind. The gap comes
 * from the spawner's selected pattern. SetMovement also gives each child Building a shared
 * material and may start it moving. SetRandomColors tints those materials, the lighting, fog,
 * cameras and ground from one palette entry.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class BuildingsMovement : MonoBehaviour
{
    public static BuildingsMovement instance;

    [SerializeField] Vector2 movementAmplitudeRange;
    [SerializeField] Vector2 movementSpeedRange;
    [SerializeField, Range(0, 100)] int canMovePercent;
    bool isInit;
    [SerializeField] BuildingColors[] buildingsColors;
    [SerializeField] Material[] buildingMaterials;

    MeshRenderer _mr_ground;
    int _i_olderLevelID;

    [HideInInspector]
    public List<GameObject> cubes = new List<GameObject>();
    [SerializeField]
    float viewDistanceToMoveItemsToFront = 200;
    [SerializeField]
    float viewDistanceToMoveItemsToBack = 50;
    /// <summary>
    /// Starts at 99, so the first reroll check only loops if 99 is itself a valid palette index.
    /// </summary>
    int _i_olderColorID = 99;

    private void Awake()
    {
        instance = this;
    }

    private void Update()
    {
        if (!isInit)
        {
           
            return;
        }

        // Both ends are read each frame, so the list must hold at least one object once isInit is
        // set.
        float lastCubesZ = cubes[cubes.Count - 1].transform.position.z;
        float firstCubesZ = cubes[0].transform.position.z;

            if (MainCharacter.Instance.transform.position.z + viewDistanceToMoveItemsToFront > lastCubesZ)
            {
                do
                {
                   
                    for (int i = 0; i < 2; i++)
                    {
                       
                        GameObject g_temp = cubes[0];
                        cubes.RemoveAt(0);
                        cubes.Add(g_temp);
                        // lastCubesZ is not updated inside the for, so both moved objects land at
                        // the same z: with a last z of 300 and a distance of 20, the pair goes to
                        // 320, and the next pass starts from 320.
                        g_temp.transform.position = new Vector3(g_temp.transform.position.x, g_temp.transform.position.y, lastCubesZ + BuildingsSpawner.Instance.selectedPattern.distanceFromLastZ);
                    }

                    lastCubesZ = cubes[cubes.Count - 1].transform.position.z;

                } while (MainCharacter.Instance.transform.position.z + viewDistanceToMoveItemsToFront > lastCubesZ);

            }
            else if (MainCharacter.Instance.transform.position.z - viewDistanceToMoveItemsToBack < firstCubesZ)
            {
                do
                {
                    for (int i = 0; i < 2; i++)
                    {

                        GameObject g_temp = cubes[cubes.Count - 1];
                        cubes.RemoveAt(cubes.Count - 1);
                        cubes.Insert(0, g_temp);
                        g_temp.transform.position = new Vector3(g_temp.transform.position.x, g_temp.transform.position.y, firstCubesZ - BuildingsSpawner.Instance.selectedPattern.distanceFromLastZ);
                    }

                    firstCubesZ = cubes[0].transform.position.z;


                } while (MainCharacter.Instance.transform.position.z - viewDistanceToMoveItemsToBack < firstCubesZ);

            }

    }

    
    public void AddCubeToList(GameObject buildingPattern)
    {
        cubes.Add(buildingPattern);
    }
    public void ClearCubesList()
    {
        cubes.Clear();
    }

    public void SetMovement(bool state)
    {
      
        isInit = state;

        if (isInit)
        {
            foreach (Building building in this.GetComponentsInChildren<Building>().ToList())
            {

                // Float Random.Range includes both ends, and this gives each building an even
                // chance of the first or second shared material.
                if (Random.Range(0f, 1f) < 0.5f)
                {
                    building.GetComponent<MeshRenderer>().sharedMaterial = buildingMaterials[0];
                }
                else
                {
                    building.GetComponent<MeshRenderer>().sharedMaterial = buildingMaterials[1];
                }

                // With canMovePercent at 30, about 30 percent of buildings start moving, each with
                // its own amplitude and speed drawn between the x and y of the ranges.
                if (Random.Range(0f, 1f) <= canMovePercent / 100f)
                {
                    float amplitude = Random.Range(movementAmplitudeRange.x, movementAmplitudeRange.y);
                    float speed = Random.Range(movementSpeedRange.x, movementSpeedRange.y);
                    building.Move(true, amplitude, speed);

                }
            }
        }
    }


    public void SetRandomColors()
    {

        int _i_random = Random.Range(0, buildingsColors.Length);
        // The reroll runs only when the saved level has changed since the last call. Replaying a
        // level may keep its palette, while a new level gets a different one.
        if (_i_olderLevelID != SC_SaveManager.saveContainer.i_levels)
        {
            while (_i_olderColorID == _i_random)
            {
                _i_random = Random.Range(0, buildingsColors.Length);
            }
        }
        
        _i_olderColorID = _i_random;
        _i_olderLevelID = SC_SaveManager.saveContainer.i_levels;

        // These are shared material assets, so the new colors reach every renderer using them at
        // once.
        buildingMaterials[0].color = buildingsColors[_i_random].Cl_primary;

        buildingMaterials[1].color = buildingsColors[_i_random].Cl_secondary;

        RenderSettings.ambientLight = buildingsColors[_i_random].Cl_ambiantLight;

        SC_CinematicCamera.instance.SetCamerasColor(buildingsColors[_i_random].Cl_camera);

        RenderSettings.fogColor = buildingsColors[_i_random].Cl_camera;

        SC_ShopScreen.Instance.camera_shop.backgroundColor = buildingsColors[_i_random].Cl_camera;

        // The ground renderer is looked up by object name on the first call and cached for later
        // calls.
        if (_mr_ground == null)
        {
            _mr_ground = GameObject.Find("Sol_100").GetComponent<MeshRenderer>();
        }

        _mr_ground.sharedMaterial.color = buildingsColors[_i_random].CL_ground;

    }

    [System.Serializable]
    public class BuildingColors
    {
        public Color Cl_primary;
        public Color Cl_secondary;
        public Color Cl_ambiantLight;
        public Color Cl_camera;
        public Color CL_ground;
    }
}
