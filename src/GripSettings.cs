/*
 * A ScriptableObject asset, created from the "Grip" menu entry, that holds three materials:
 * enabled, activated and disabled.
 */
using UnityEngine;



[CreateAssetMenu(menuName = "Grip")]
public class GripSettings : ScriptableObject
{
    public Material enabledMat;
    public Material activatedMat;
    public Material disabledMat;
}
