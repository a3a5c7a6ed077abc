/*
 * Draws a 100-unit cyan upward ray from this object in the Scene view.
 */
using UnityEngine;

public class PatternLimiter : MonoBehaviour
{
    private void OnDrawGizmos()
    {
        Debug.DrawRay(transform.position, Vector3.up * 100f, Color.cyan);
    }

}
