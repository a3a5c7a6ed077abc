/*
 * Teleports the player to portalOut on entering the trigger, with a sound and smoke. isTP blocks
 * repeat triggers until Update sees MainCharacter.Instance.isPortal turn false.
 */
using UnityEngine;

public class portalManager : MonoBehaviour
{
    public GameObject portalOut;
    public ParticleSystem smokeEffect;

    private bool isTP = false;

    void Update()
    {
        if (isTP && !MainCharacter.Instance.isPortal)
        {
            isTP = false;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.GetComponent<MainCharacter>() != null && !isTP)
        {
            isTP = true;
            SC_SoundManager.PlaySoundEffect("tp", .5f);
            // The move runs as a coroutine on this component, so it ends if this portal object is
            // deactivated.
            StartCoroutine(MainCharacter.Instance.SnapToPositionPortal(portalOut.transform.position));
            smokeEffect.Play();
        }
    }
}
