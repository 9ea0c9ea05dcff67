using UnityEngine;
using AssemblyCSharp;

public class TyreReset : MonoBehaviour, ResetGameListener {
	
	// Use this for initialization
	void Start () {
		PlayerState.AddResetListener (this);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag ("Player")) {
			// Any collider tagged Player must carry MyController on the same object.
			other.GetComponent<MyController>().travelledDistance = 0;
		}
	}

	public void ResetTriggered ()
	{

	}
}
