using UnityEngine;

public class ObjectSpawner : MonoBehaviour
{
    public Vector3 spawnPosition;
    public Vector3 spawnRotation;
    public GameObject[] objects;
    
    void Awake() {
        // selectedBike must be a valid index into objects. The same key picks the bike stats in
        // MyController.
        GameObject bike = Instantiate(objects[PlayerPrefs.GetInt("selectedBike", 0)], spawnPosition, Quaternion.identity) as GameObject;
        
        // Set the start rotation of the bike for this level
        bike.transform.Rotate (spawnRotation);
		PlayerState.startPos = spawnPosition;
		// The rotation is stored after spawnRotation is applied, so ResetPlayer restores the same
		// heading.
		PlayerState.startRotation = bike.transform.rotation;
    }

    // Update is called once per frame
    void Update()
    {
    
    }
}
