/*
 * Bounces the player straight up when its tagged collider enters this trigger. AI racers and other
 * colliders are ignored.
 */
using UnityEngine;

public class ObstacleLong : MonoBehaviour
{
    private void Awake()
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag != "CollideGripAndCoin")
            return;

        MainCharacter player = other.GetComponent<MainCharacter>();

        if (player)
        {
            player.SetModeBounce(Vector3.up, true);
        }
    }
}
