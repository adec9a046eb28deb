using UnityEngine;

public class Waves : MonoBehaviour {

	public float amplitude = 5;
	public float frequency = 1;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Adds only this frame's change of the sine, so the object bobs around its placed position
		// instead of being pinned to it.
		transform.position += amplitude*((Mathf.Sin(2*Mathf.PI*frequency*Time.time))-(Mathf.Sin(2*Mathf.PI*frequency*(Time.time-Time.deltaTime))))*transform.up;
	}
}
