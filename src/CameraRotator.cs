/*
 * Each frame, eases this object's rotation toward the rotationAngles entry picked by currentAngle,
 * at a rate set by rotationSpeed.
 */
using UnityEngine;

public class CameraRotator : MonoBehaviour
{
	[SerializeField] private float rotationSpeed;
	public Vector3[] rotationAngles = new Vector3[] { Vector3.zero };
	public int currentAngle = 0;
	// Update is called once per frame
	void LateUpdate()
	{
		this.transform.rotation =
			 Quaternion.Lerp(this.transform.rotation, Quaternion.Euler(rotationAngles[currentAngle]), Time.fixedDeltaTime * rotationSpeed);
	}
}
