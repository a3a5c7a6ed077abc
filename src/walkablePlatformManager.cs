/*
 * Switches the player into running mode when they land on this platform.
 */
using UnityEngine;

public class walkablePlatformManager : MonoBehaviour
{
	private void OnTriggerEnter(Collider other)
    {
        MainCharacter mC = other.gameObject.GetComponent<MainCharacter>();
        // Ignores colliders that are not the player, and also a player who cannot trigger, is
        // invincible or is already running. Entry is therefore handled once until isRunning is
        // cleared.
        if (!mC || !mC.CanTrigger || mC.IsInvincible == true || MainCharacter.Instance.isRunning == true)
            return;
        MainCharacter.Instance.isRunning = true;
        MainCharacter.Instance.transform.rotation = Quaternion.Euler(new Vector3(0, MainCharacter.Instance.transform.eulerAngles.y, MainCharacter.Instance.transform.eulerAngles.z));
        // Puts the player 3.5 units above this object's first child, which must exist. The line
        // above it has already zeroed the player's X rotation.
        MainCharacter.Instance.transform.position = new Vector3(MainCharacter.Instance.transform.position.x, transform.GetChild(0).transform.position.y + 3.5f, MainCharacter.Instance.transform.position.z);
        MainCharacter.Instance.SetModeRun(true);
    }
}
