/*
 * Declares only the nested curve type enum; the component has no behavior.
 */
using UnityEngine;

public class loopingManager : MonoBehaviour
{
    public enum CurveType { Spirale, Looping, Toboggant }
}
