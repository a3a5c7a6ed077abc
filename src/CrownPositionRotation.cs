/*
 * Each frame, puts the object back at the offset from its parent captured in Awake and spins it
 * about the world Y axis at 100 degrees per second, with X fixed at -90.
 */
using UnityEngine;

public class CrownPositionRotation : MonoBehaviour
{
  private Vector3 defaultOffset;
  private float f_rotation;

  private void Awake()
  {   
    defaultOffset = transform.position - transform.parent.transform.position;
  }

  private void LateUpdate()
  {
    transform.position = transform.parent.transform.position + defaultOffset;

    f_rotation += 100 * Time.deltaTime;
    if (f_rotation > 360 || f_rotation < 0)
      f_rotation %= 360;

    transform.eulerAngles = new Vector3(-90, f_rotation, 0);

  }
}
