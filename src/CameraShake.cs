using UnityEngine;

/// <summary>
/// Shakes the camera's local position for a while, then puts it back where it was.
/// </summary>
public class CameraShake : MonoBehaviour {

	public float shakeAmount = 1f;		// used when a shake is given no amount

	private float shakeTime;
	private float amount;
	private bool shaking;
	private Vector3 restPosition;

	// The earthquake lasts 4 seconds and calls Shake(4, 0): duration first, then amount.
	public void Shake (float duration, float shakeStrength) {
		if (!shaking) restPosition = transform.localPosition;
		shaking = true;
		shakeTime = Mathf.Max(shakeTime, duration);
		amount = shakeStrength > 0 ? shakeStrength : shakeAmount;
	}

	public void LateUpdate () {
		if (!shaking) return;
		// A paused game holds the camera where it is.
		if (Time.deltaTime == 0) return;
		if (shakeTime > 0) {
			transform.localPosition = restPosition + Random.insideUnitSphere * amount;
			shakeTime -= Time.deltaTime;
		} else {
			StopShake();
		}
	}

	public void OnDisable () {
		if (shaking) StopShake();
	}

	void StopShake () {
		transform.localPosition = restPosition;
		shakeTime = 0;
		shaking = false;
	}
}
