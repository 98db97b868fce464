using UnityEngine;

public class AnimationHelper : MonoBehaviour {

    // Use this for initialization
    void Start () {

    }
	
	// Update is called once per frame
	void Update () {

    }

    public void StartDeathAnim()
    {
        this.GetComponent<Animator>().SetBool("InitDeathAnim", true);
    }

    public void StartHitAnim()
    {
        this.GetComponent<Animator>().SetBool("PlayAnimation", true);
    }

    public void ResetAnim()
    {
        this.GetComponent<Animator>().SetBool("PlayAnimation", false);
    }
}
