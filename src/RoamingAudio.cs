using UnityEngine;

public class RoamingAudio : MonoBehaviour {

	public float radius = 5f;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		gameObject.transform.position = new Vector3(Mathf.Sin(Time.time) * radius, gameObject.transform.position.y, Mathf.Cos(Time.time) * radius);
	}
}
