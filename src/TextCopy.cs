/*
 * Mirrors one UI text into another by copying it every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextCopy : MonoBehaviour {

	public Text from;
	public Text to;
	void Start () 
	{
		
	}
	
	void Update () 
	{
		to.text = from.text;	
	}
}
