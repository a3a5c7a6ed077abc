/*
 * Pushes the building up or down by a random amount from the spawner's range on Awake and keeps
 * that height as its base. Once Move enables it, the building bobs up and down around that base.
 */
using UnityEngine;

public class Building : MonoBehaviour
{
    private float basePositionY;
    private float movementAmplitude;
    private float movementSpeed;
    private bool canMove = false;

    private void Awake()
    {
        // BuildingsSpawner.Instance must already exist when this Awake runs.
        transform.position = new Vector3(transform.position.x, transform.position.y + Random.Range(BuildingsSpawner.Instance.verticalOffsetRandomDown, BuildingsSpawner.Instance.verticalOffsetRandomUp), transform.position.z);
        basePositionY = transform.position.y;
    }

    private void Update()
    {
        if (canMove)
        {
            // Y is rebuilt from basePositionY every frame rather than added to, so the height
            // never drifts. With amplitude 2, Y stays within base ±2, and the speed scales how
            // fast Time.time goes through the sine.
            transform.position = new Vector3(transform.position.x, basePositionY, transform.position.z) + (Vector3.up * movementAmplitude) * Mathf.Sin(Time.time * movementSpeed);
        }
    }

    public void Move(bool p_canMove, float amplitude, float speed)
    {
        canMove = p_canMove;
        movementAmplitude = amplitude;
        movementSpeed = speed;
    }
}
