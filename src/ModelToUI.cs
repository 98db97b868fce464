/*
 * Places this UI object at the screen position of one named scene object and turns it about z by
 * the negated y angle of another. It looks both objects up by name again whenever either reference
 * is missing.
 */
using UnityEngine;

public class ModelToUI : MonoBehaviour {

    public string positionObj;
    protected Transform positionT;
    public string rotationObj;
    protected Transform rotationT;

	// Use this for initialization
	void OnEnable () 
    {
       Bind(); 
	}

    void Update()
    {
        Project();
    }
	
    public void Bind()
    {
        // GameObject.Find returns null for a missing name, and reading .transform then throws; the
        // exception is caught. If the first lookup fails, the second is not attempted.
        try
        {
            positionT = GameObject.Find(positionObj).transform;
            rotationT = GameObject.Find(rotationObj).transform;
        }
        catch
        {

        }
    }

	// Update is called once per frame
	public void Project () {
        if (!InGameScreen.cueController) return;

        if(!positionT || !rotationT)
        {
            Bind();
            if (!positionT || !rotationT) return;
        }

        gameObject.transform.position = InGameScreen.cueController.currentCamera.WorldToScreenPoint(positionT.position);
        gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -rotationT.rotation.eulerAngles.y));
	}
}
