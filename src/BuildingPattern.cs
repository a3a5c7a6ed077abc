/*
 * Editor-creatable asset pairing a prefab with a float Z distance.
 */
using UnityEngine;

[CreateAssetMenu]
public class BuildingPattern : ScriptableObject
{
    public float distanceFromLastZ;
    public GameObject type;
}
