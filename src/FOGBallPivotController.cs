/*
 * Places this object at a scaled offset from its parent. Start multiplies radius by the slider's
 * radius once, for example 0.75 × 2 = 1.5, and Reset forwards to the slider.
 */
using UnityEngine;

public class FOGBallPivotController : MonoBehaviour {

	[SerializeField]
	private FOGCircularSlider circularSlider;
	public float radius = 0.75f;
	private  Vector3 strPosition = Vector3.zero;
  
	void Start () {
		strPosition = this.transform.position;
		radius *= circularSlider.radius;
	}
	
   public void SetPosition(Vector3 localPosition)
    {
	transform.localPosition = radius * localPosition;
	}

	public void Reset()
	{
		circularSlider.Reset();
	}
  
}
