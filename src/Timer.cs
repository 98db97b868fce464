/*
 * Counts down from timeout after each enable and shows the whole seconds left. At zero it sends
 * messageOnTimeout to notifyOnTimeout and disables itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour 
{
	public Text timerText;

	public GameObject notifyOnTimeout;

	public string messageOnTimeout;

	float time;

	public float timeout = 15f;

	void OnEnable()
	{
		time = Time.time;
	}

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
		// The +1 makes truncation show the current second: with timeout 15, 0.5 s elapsed gives
		// 15, and 0 is reached at 16 s.
		int countdown = (int)(timeout + 1 - Time.time + time);
		if(countdown <= 0)
		{
			if(notifyOnTimeout)
			{
				notifyOnTimeout.SendMessage(messageOnTimeout);
			}
			gameObject.SetActive(false);
		}
		
		timerText.text = countdown.ToString();
	}

	void OnDisable()
	{
		try 
		{


		}
		catch{}
	}
}
