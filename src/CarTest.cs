/*
 * Moves a car model that rides on a sphere rigidbody. The model copies the sphere's position and
 * turns with horizontal input, and forward force is applied only while grounded.
 */
using UnityEngine;

public class CarTest : MonoBehaviour
{
	private Vector3 input;

	public Transform carModel;

	public Rigidbody carSphereRigidbody;

	public float force = 50f;

	public LayerMask groundLayer;

	private bool grounded;

	public float groundedDrag = 2f;

	public float inAirDrag;

	private Quaternion wantedRot;

	private void Update()
	{
		HandleInput();
		AlignCarModel();
		carSphereRigidbody.drag = (grounded ? groundedDrag : inAirDrag);
	}

	private void HandleInput()
	{
		input = new Vector3(Input.GetAxisRaw("Horizontal"), 0f, Input.GetAxisRaw("Vertical"));
	}

	private void AlignCarModel()
	{
		carModel.position = carSphereRigidbody.position;
		if (Physics.Raycast(carModel.position, Vector3.down, out var hitInfo, 100f, groundLayer))
		{
			// A ray that misses leaves grounded unchanged; a hit counts as grounded only when it
			// is within 1.5 units.
			grounded = hitInfo.distance < 1.5f;
		}
		carModel.Rotate(Vector3.up * input.x * Time.deltaTime * 90f);
	}

	private void FixedUpdate()
	{
		if (grounded)
		{
			carSphereRigidbody.AddForce(carModel.forward * input.z * force);
		}
	}
}
