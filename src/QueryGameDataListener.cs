/*
 * Base component for objects receiving a string result through onResourceResult.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public abstract class QueryGameDataListener : MonoBehaviour
{
    public abstract void onResourceResult(string msg);
}
