/*
 * Spins the object about its local x axis at _spinSpeed degrees per second, reversed when
 * _clockwise is false.
 */
using UnityEngine;

public class MovingCoins : MonoBehaviour
{
	[SerializeField]
	[Range(0f, 200f)]
	private float _spinSpeed = 30f;

	[SerializeField]
	private bool _clockwise = true;

	private void Update()
	{
		transform.Rotate(Time.deltaTime * _spinSpeed * (_clockwise ? Vector3.right : Vector3.left));
	}
}
