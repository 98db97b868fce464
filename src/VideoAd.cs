using UnityEngine;
using System.Collections;

public class VideoAd : MonoBehaviour {

	public GameObject myButton;


	// Use this for initialization
	IEnumerator Start () {
		while(!Global.myInstance)
		{
			yield return null;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(myButton)
		{
			myButton.SetActive(Global.hasVideoAd);
		}
	}

	public void OnClick()
	{
		Global.ShowVideoAd();

		if(myButton)
		{
			myButton.SetActive(false);
		}
	}
}
