using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour {

	public float tutorialLabelDuration = 5;
	public float tutorialLabelGap = 1;

	public string[] tutorialMobile;
	public string[] tutorialWeb;

	string[] tutorial;

	protected float tutorialTime = 0;

	public Text label;

	// Use this for initialization
	void OnEnable () 
	{

		tutorial = tutorialWeb;
	}
	
	void LateUpdate()
	{
		tutorialTime += Time.deltaTime;
	}

	// Update is called once per frame
	void Update () 
	{
		//Clear tutorial
		label.text = string.Empty;

		//Calculate end of tutorial instructions
		float tutorialEndTime = tutorial.Length * tutorialLabelDuration + (tutorial.Length - 1) * tutorialLabelGap;

		//If more than end of tutorial, do nothing
		if(tutorialTime > tutorialEndTime)
		{
			return;
		}

		if(tutorial != null && tutorial.Length > 0 && tutorialTime <= tutorialEndTime)
		{


			float ratio = tutorialTime / (tutorialLabelDuration + tutorialLabelGap);

			//Select tutorial line
			float labelTime = Mathf.FloorToInt(ratio) * (tutorialLabelDuration  + tutorialLabelGap) + tutorialLabelDuration;

			//Loop through paragraphs
			foreach(string line in tutorial)
			{
				//If first quadrant is our tutorial
				if(line == tutorial[Mathf.FloorToInt(ratio)])
				{
					//And we are inside limits
					if(labelTime >= tutorialTime)
					{
						//Show it
						label.text = line;
					}
				}
			}

		}
	}
}
