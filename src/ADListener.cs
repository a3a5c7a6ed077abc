/*
 * Abstract Unity component base for receiving a rewarded-video result with its code.
 */
using UnityEngine;

public abstract class ADListener : MonoBehaviour
{

    public abstract void RewardVideo(string code);
}
