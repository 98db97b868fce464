/*
 * Turns a drag inside a round UI control into a two-axis spin offset for the cue. The knob follows
 * the pointer but stays inside the circle, and the offset from the center is scaled to -1..1 per
 * axis in displacementX and displacementZ. While the knob is held, MultiplayerManager's cue
 * rotation and control flags are turned off, and releasing the pointer turns them back on. In
 * turn-based play, input is ignored when it is not this player's turn.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FOGCircularSlider : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler 
{


	/// <summary>
	/// Raised on every drag step, after displacementX and displacementZ have been updated.
	/// </summary>
	public delegate void OnCircularSlider(FOGCircularSlider circularSlider);
	public event OnCircularSlider CircularSliderPress;

	[SerializeField]
	private RectTransform touch;

	[SerializeField]
	public float radius = 1;

	public float displacementZ;
	public float displacementX;

	private Vector3? strPosition = null;

	private RectTransform myRT;

	protected FOGAnimation[] animations;

	private bool isSelected;
	public bool turnBased;

	void Update()
	{

		// The center is re-read every frame so drags measure from where the control is now, even
		// if its animations move it.
		strPosition = transform.position;

		if (animations != null) {
			foreach (FOGAnimation a in animations) {
				// While any attached animation is away from its From state, the cue stays locked.
				if (a.CurrentTransform != a.From) {
					MultiplayerManager.instance.canRotateCue = false;
					MultiplayerManager.instance.canControlCue = false;
				}
			}
		}

	}

	void Awake()
	{
		myRT = gameObject.GetComponent<RectTransform> ();
		// Keeps the knob's whole width inside the circle. For example, a 200-wide control with a
		// 40-wide knob gives 100 - 20 = 80.
		radius = (myRT.rect.width / 2) - (touch.rect.width / 2);

		animations = gameObject.GetComponents<FOGAnimation>();
	}

	// Use this for initialization
	void Start () {
		
	}

	public void OnPointerDown(PointerEventData ped) {

		if (turnBased && ServerController.serverController && !ServerController.serverController.isMyQueue)
			return;

		MultiplayerManager.instance.canRotateCue = false;
		MultiplayerManager.instance.canControlCue = false;

		isSelected = true;
	}

	public void OnPointerUp(PointerEventData ped) {
		MultiplayerManager.instance.canRotateCue = true;
		// Cue control comes back only when there is no server controller or it is this player's
		// turn.
		if (!ServerController.serverController || ServerController.serverController.isMyQueue)
			MultiplayerManager.instance.canControlCue = true;

		// The spin values are cleared only if this control took the press. The knob itself goes
		// back to the center only through Reset.
		if (!isSelected)
			return;
		
		isSelected = false;
		displacementX = 0;
		displacementZ = 0;
	}

	public void OnDrag(PointerEventData ped) {
		
		if (turnBased && ServerController.serverController && !ServerController.serverController.isMyQueue)
			return;

		MultiplayerManager.instance.canRotateCue = false;
		MultiplayerManager.instance.canControlCue = false;

		Vector3 curPosition = ped.position;
		// The limit uses the larger local scale, so the clamp still matches the drawn circle when
		// the control is scaled.
		Vector3 dist = Vector3.ClampMagnitude(curPosition - (Vector3)strPosition, Mathf.Max(myRT.localScale.x, myRT.localScale.y) * radius);

		touch.position = (Vector3)strPosition + dist;

		// Normalizes by the same scaled radius. For example, with radius 80 at scale 1, a drag 40
		// to the right gives displacementX 0.5, and a drag at the rim gives 1.
		displacementX = Mathf.Clamp( 1 / (radius * Mathf.Max(myRT.localScale.x, myRT.localScale.y)) * dist.x, -1, 1);
		displacementZ = Mathf.Clamp( 1 / (radius * Mathf.Max(myRT.localScale.x, myRT.localScale.y)) * dist.y, -1, 1);

		if (CircularSliderPress != null)
			CircularSliderPress(this);

	}

	public void Reset() {
		strPosition = transform.position;
		touch.position = (Vector3)strPosition;
	}

}
