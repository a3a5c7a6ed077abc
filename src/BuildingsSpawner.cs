/*
 * Spawns two facing rows of buildings along a road and registers each one with BuildingsMovement
 * so they can be moved and coloured as a group. InitBuildings runs in a fixed order: it stops
 * movement, empties both the movement list and this object's children, picks a random pattern,
 * places left/right pairs until the configured distance is covered, tilts each pair to suit the
 * curve state, then assigns colours and restarts movement. Awake publishes the singleton and uses
 * this transform as the container that later receives every spawned building.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingsSpawner : MonoBehaviour
{
    public static BuildingsSpawner Instance { get; private set; }
    public Transform buildingsContainer { get; private set; }
    public BuildingPattern selectedPattern { get; private set; }

    [SerializeField]
    private float posStartX, posStartY, posStartZ;

    [SerializeField, Range(100, 600)]
    private float distanceToCover = 400f;

    [SerializeField, Range(0, 100)]
    private float distanceFromCenterOfRoad = 10f;

    public float verticalOffsetRandomUp { get; private set; } = 25f;
    public float verticalOffsetRandomDown { get; private set; } = -25f;

    [SerializeField]
    private List<BuildingPattern> patterns;

    void Awake()
    {
        Instance = this;
        buildingsContainer = transform;
    }

    public void InitBuildings(SC_CurvedWorldManager.e_curved_state _curved_state)
    {
        BuildingsMovement.instance.SetMovement(false);
        BuildingsMovement.instance.ClearCubesList();
        ClearBuildingsContainer();

        // Picks a pattern uniformly because the integer Random.Range excludes its upper bound; an
        // empty list makes the index throw.
        BuildingPattern choosenPattern = selectedPattern = patterns[Random.Range(0, patterns.Count)];

        float distanceCovered = 0f;

        // Drawn once per call, so every pair in this run gets the same tilt choice for None, Left
        // and Right: below 0.33 no tilt, 0.33 to 0.66 one direction, otherwise the opposite.
        float randVal = Random.value;

        // Needs a positive distanceFromLastZ or this never exits; with 400 to cover and a step of
        // 50, pairs land at offsets 0 to 350, giving 8 pairs and 16 buildings.
        while (distanceCovered < distanceToCover)
        {
            BuildingsMovement.instance.AddCubeToList(Instantiate(choosenPattern.type, new Vector3(posStartX - (1 * distanceFromCenterOfRoad), posStartY, posStartZ + distanceCovered), Quaternion.identity, transform));
            // The right-hand building is turned 180 degrees about Y so it faces the road,
            // mirroring the left one.
            BuildingsMovement.instance.AddCubeToList(Instantiate(choosenPattern.type, new Vector3(posStartX + (1 * distanceFromCenterOfRoad), posStartY, posStartZ + distanceCovered), Quaternion.Euler(0, 180, 0), transform));

            switch (_curved_state)
            {
                case SC_CurvedWorldManager.e_curved_state.None:
                case SC_CurvedWorldManager.e_curved_state.Left:
                case SC_CurvedWorldManager.e_curved_state.Right:
                    if (randVal >= 0.33f)
                    {
                        if (randVal < 0.66f)
                        {
                            // Count - 1 is the right building just added and Count - 2 the left
                            // one; Rotate works in local space, and the right building's X axis is
                            // reversed by its 180 degree turn, so opposite angles give both the
                            // same world tilt.
                            BuildingsMovement.instance.cubes[BuildingsMovement.instance.cubes.Count - 1].transform.Rotate(Vector3.left * 30);
                            BuildingsMovement.instance.cubes[BuildingsMovement.instance.cubes.Count - 2].transform.Rotate(Vector3.left * -30);
                        }
                        else
                        {
                            BuildingsMovement.instance.cubes[BuildingsMovement.instance.cubes.Count - 1].transform.Rotate(Vector3.left * -30);
                            BuildingsMovement.instance.cubes[BuildingsMovement.instance.cubes.Count - 2].transform.Rotate(Vector3.left * 30);
                        }
                    }
                    break;

                // Up always uses the middle-band tilt and Down the upper-band tilt; any state
                // without a case gets no tilt.
                case SC_CurvedWorldManager.e_curved_state.Up:
                    BuildingsMovement.instance.cubes[BuildingsMovement.instance.cubes.Count - 1].transform.Rotate(Vector3.left * 30);
                    BuildingsMovement.instance.cubes[BuildingsMovement.instance.cubes.Count - 2].transform.Rotate(Vector3.left * -30);
                    break;

                case SC_CurvedWorldManager.e_curved_state.Down:
                    BuildingsMovement.instance.cubes[BuildingsMovement.instance.cubes.Count - 1].transform.Rotate(Vector3.left * -30);
                    BuildingsMovement.instance.cubes[BuildingsMovement.instance.cubes.Count - 2].transform.Rotate(Vector3.left * 30);
                    break;
            }

            distanceCovered += choosenPattern.distanceFromLastZ;
        }

        // Colours are applied while movement is still off, before it is turned back on.
        BuildingsMovement.instance.SetRandomColors();

        BuildingsMovement.instance.SetMovement(true);
    }

    private void ClearBuildingsContainer()
    {
        // Counts down so each child index stays valid as children are destroyed.
        for (int i = buildingsContainer.childCount - 1; i >= 0; i--)
        {
            Destroy(buildingsContainer.GetChild(i).gameObject);
        }
    }
}
