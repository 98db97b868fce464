using UnityEngine;

public class PingPongColour : MonoBehaviour {

	public Material mat;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		mat.SetColor("_TintColor", new Color(1,1,1,Mathf.Abs(Mathf.Sin(Time.time) * 50f / 255f)));
	}
}
