/*
 * Lets a UI slider set shot power on touch screens. Dragging the slider sets the cue controller's
 * displacement to a fraction of its maximum. Pressing or hovering the slider stops cue rotation
 * and marks the cue controller as being in the slider. Releasing restores rotation on this
 * player's turn and resets the slider one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FOGCueForce : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {

	public Slider slider;
	public float cueForceValue;

	[SerializeField]
	private float startValue = 1f;
    
	[SerializeField]
	private FOGAnimation myAnimation;
	private float lastTrigger;

	void Awake() 
	{
		
		// On non-touch platforms the slider is turned off entirely.
		if (MultiplayerManager.instance && !MultiplayerManager.instance.isTouchScreen)
        {
            gameObject.SetActive(false);
            return;
        }
	}

	// Use this for initialization
	void Start () 
	{
		slider.value = startValue;
	}

	/// <summary>
	/// Runs only when all balls are at rest and it is this player's turn. For example, a slider
	/// value of 0.6 with cueMaxDisplacement 2 gives a displacement of 1.2.
	/// </summary>
	public void MoveForceSlider()
	{
		if (!InGameScreen.cueController.allIsSleeping)
			return;
		if (ServerController.serverController && !ServerController.serverController.isMyQueue)
			return;
		
		MultiplayerManager.instance.canRotateCue = false;
		InGameScreen.cueController.inTouchForceSlider = true;
		InGameScreen.cueController.cueForceisActive = true;
		cueForceValue = slider.value;
		InGameScreen.cueController.cueDisplacement = InGameScreen.cueController.cueMaxDisplacement * cueForceValue;
	}

	public void ResetSlider() {
		StartCoroutine(WaitAndResetValue());
	}

	/// <summary>
	/// The reset waits to the end of the frame, so the slider's value change from the release is
	/// not overwritten in the same frame.
	/// </summary>
	IEnumerator WaitAndResetValue()
	{
		yield return new WaitForEndOfFrame();
		slider.value = startValue;
	}

	public void OnPointerDown(PointerEventData ped) 
	{
		MultiplayerManager.instance.canRotateCue = false;
		InGameScreen.cueController.inTouchForceSlider = true;
	}

	public void OnPointerUp(PointerEventData ped) 
	{
		InGameScreen.cueController.inTouchForceSlider = false;
		if (!ServerController.serverController || ServerController.serverController.isMyQueue)
			MultiplayerManager.instance.canRotateCue = true;


		ResetSlider();
	}

	public void OnPointerEnter(PointerEventData ped) 
	{
		MultiplayerManager.instance.canRotateCue = false;
		InGameScreen.cueController.inTouchForceSlider = true;
	}

	public void OnPointerExit(PointerEventData ped) 
	{
		InGameScreen.cueController.inTouchForceSlider = false;
		if (!ServerController.serverController || ServerController.serverController.isMyQueue)
			MultiplayerManager.instance.canRotateCue = true;
	}

	public void Trigger() {
		// Skips a second trigger within the same frame, because Time.time does not change during a
		// frame.
		if (lastTrigger == Time.time)
			return;

		Debug.Log("Triggering at " + Time.time);
		myAnimation.Trigger();
		lastTrigger = Time.time;
	}
}
