/*
 * Each late update, eases the camera toward the target's position offset 10 units up and minus 10
 * on world z.
 */
using UnityEngine;

public class CarCameraFollow : MonoBehaviour
{
	public Transform followTransform;

	public float followSpeed = 5f;

	private void LateUpdate()
	{
		transform.position = Vector3.Lerp(transform.position, new Vector3(followTransform.position.x, followTransform.position.y + 10f, followTransform.position.z - 10f), Time.deltaTime * followSpeed);
	}
}
