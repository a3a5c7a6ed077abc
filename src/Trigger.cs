/*
 * Passes each entering collider to OnEnter subscribers.
 */
using UnityEngine;

public class Trigger : MonoBehaviour
{
    public event System.Action<Collider> OnEnter;
    private void OnTriggerEnter(Collider other)
    {
        OnEnter?.Invoke(other);
    }
}
