/*
 * Each frame, turns the object to face directly away from the main camera and keeps it at its
 * starting offset from its parent, so parent rotation never swings it around.
 */
using UnityEngine;

public class LockRotationText : MonoBehaviour
{
    private Vector3 defaultOffset;

    private void Awake()
    {
        transform.LookAt(Camera.main.transform);
        transform.forward = -transform.forward;
        defaultOffset = transform.position - transform.parent.transform.position;
    }

    private void Update()
    {
        transform.LookAt(Camera.main.transform);
        transform.forward = -transform.forward;
    }

    private void LateUpdate()
    {
        transform.position = transform.parent.transform.position + defaultOffset;
    }
}
