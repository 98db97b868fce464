/*
 * Lays a cover object over a button, sized and placed to match it, and turns clicks into a
 * flashing coming-soon message. Every frame, Update copies the interactable flag onto the button.
 * While interactable, it also moves the cover to the button and copies the sprite states from
 * coverBtn, which is the first Button found on this object or its children.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ComingSoon : MonoBehaviour {
	public Button comingSoonButton;
	public GameObject cover;
	private Button coverBtn;
	public Flash comingSoonMessage;
	public bool interactable = true;


	void OnEnable() {
		if (comingSoonButton) {
			cover.transform.position = comingSoonButton.transform.position; 
			cover.GetComponent<RectTransform>().SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, comingSoonButton.GetComponent<RectTransform>().rect.width);
			cover.GetComponent<RectTransform>().SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, comingSoonButton.GetComponent<RectTransform>().rect.height);
			coverBtn = GetComponentInChildren<Button>();
			comingSoonButton.interactable = interactable;
		}
	}

	public void OnClick() {
			if (comingSoonButton) {
				comingSoonMessage.StartFlashing();
			}
	}

	/// <summary>
	/// Recolours the covered button's Image by hand with the button's own pressed colour, and does
	/// nothing while the button is not interactable.
	/// </summary>
	public void OnPointerDown() {
		if (comingSoonButton && comingSoonButton.interactable) {
			comingSoonButton.gameObject.GetComponent<Image>().color = comingSoonButton.colors.pressedColor;
		}
	}
	
	public void OnPointerUp() {
		if (comingSoonButton && comingSoonButton.interactable) {
			comingSoonButton.gameObject.GetComponent<Image>().color = comingSoonButton.colors.normalColor;
			comingSoonButton.spriteState = coverBtn.spriteState;
		}
	}

	void Update() {
		if (comingSoonButton) {
			comingSoonButton.interactable = interactable;
			if (interactable) {
				cover.transform.position = comingSoonButton.transform.position; 
				comingSoonButton.spriteState = coverBtn.spriteState;
			}
		}
	}
	
}
