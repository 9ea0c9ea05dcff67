/*
 * Each frame moves and turns a visual wheel to match a WheelCollider. A raycast from the
 * collider's centre down its up axis puts the wheel one radius above the hit, or at full
 * suspension extension when nothing is hit. Sideways slip above 1.5 spawns SlipPrefab at the
 * contact point.
 */
using UnityEngine;

public class WheelAlignment : MonoBehaviour {
	public WheelCollider CorrespondingCollider;
	public GameObject SlipPrefab;
	public float RotationValue;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

		RaycastHit hit;
		//position of wheel
		Vector3 WheelPosition =CorrespondingCollider.transform.TransformPoint (CorrespondingCollider.center);
		if (Physics.Raycast (WheelPosition, -CorrespondingCollider.transform.up,out hit, CorrespondingCollider.suspensionDistance + CorrespondingCollider.radius ))
		{
			//updating to wheel point
			transform.position =hit.point + CorrespondingCollider.transform.up * CorrespondingCollider.radius;
		}
		else{
			transform.position =WheelPosition- CorrespondingCollider.transform.up * CorrespondingCollider.suspensionDistance;
		}
		transform.rotation = CorrespondingCollider.transform.rotation * Quaternion.Euler (RotationValue,CorrespondingCollider.steerAngle,0);
		// Multiplying by 6 turns rpm into degrees per second, since 360 / 60 = 6.
		RotationValue += CorrespondingCollider.rpm * 6 * Time.deltaTime ;

		WheelHit GroundHit;
		CorrespondingCollider.GetGroundHit (out GroundHit);

		if (Mathf.Abs (GroundHit.sidewaysSlip) > 1.5f && SlipPrefab) {
			Instantiate(SlipPrefab,GroundHit.point,Quaternion.identity);
				}
	}
}
