/*
 * Charges a coin fee of half the defeat prize, rounded up. Update recomputes the fee and whether
 * the player can afford it every frame. OnEnable lays the cover over the pay button and registers
 * this component as MultiplayerManager's fee, so MultiplayerManager.instance must exist before the
 * component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class EntranceFee : MonoBehaviour {
	private Text feeText;
	public bool canCharge = false;
	public Button payToUseButton;
	private int fee;
	public GameObject cover;
	private Button coverBtn;	
	void OnEnable() {
		feeText = this.gameObject.GetComponentInChildren<Text>();
		if (payToUseButton) { 
						cover.transform.position = payToUseButton.transform.position; 
						cover.GetComponent<RectTransform>().SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, payToUseButton.GetComponent<RectTransform>().rect.width);
						cover.GetComponent<RectTransform>().SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, payToUseButton.GetComponent<RectTransform>().rect.height);
						coverBtn = GetComponentInChildren<Button>();
				}
		MultiplayerManager.instance.fee = this;
	
	}
	// Update is called once per frame
	void Update() {
		// For example, a defeat prize of 25 gives 12.5, which rounds up to a fee of 13.
		fee = Mathf.CeilToInt(MultiplayerManager.instance.defeatPrize / 2f);
		feeText.text = fee.ToString();
		// A player who is short of the fee sees red text and a disabled pay button.
		if (PlayerStats.coins < fee) {
			feeText.color = Color.red;
			canCharge = false;
		}
		else {
			feeText.color = Color.white;
			canCharge = true;
		}
		if (payToUseButton) {
			payToUseButton.interactable = canCharge;
		}
	}

	public void OnClick() {
		if (payToUseButton) {

			if (canCharge) {
				Debug.Log ("Can Charge");
				payToUseButton.onClick.Invoke();
			}
			else {
				Debug.Log ("Can't Charge!");
				FindObjectOfType<Flash>().StartFlashing();
			}
		}

	}

	public void OnPointerDown() {
		if (payToUseButton) {
			payToUseButton.gameObject.GetComponent<Image>().color = payToUseButton.colors.pressedColor;
		}
	}
	
	public void OnPointerUp() {
		if (payToUseButton) {
			payToUseButton.gameObject.GetComponent<Image>().color = payToUseButton.colors.normalColor;
			payToUseButton.spriteState = coverBtn.spriteState;
		}
	}

	/// <summary>
	/// Deducts the fee that Update last computed, then copies the server coin total into
	/// PlayerStats so the two totals agree.
	/// </summary>
	public void CommitCharge() {
		ServerController.serverController.coins -= fee;
		PlayerStats.coins = ServerController.serverController.coins;
	}
}
