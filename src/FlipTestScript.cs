using UnityEngine;

/// <summary>
/// Keeps the rigidbody's center of mass on a chosen child transform, so the balance point can be
/// moved in the editor while playing.
/// </summary>
public class FlipTestScript : MonoBehaviour {

    public Transform centerOfMass;

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
        // Without an assigned transform the rigidbody keeps its own center of mass.
        if ( centerOfMass != null ) {
            this.rigidbody.centerOfMass = centerOfMass.localPosition;
        }
	}
}
