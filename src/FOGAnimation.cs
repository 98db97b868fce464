/*
 * Animates a UI element between From and To over animationTime seconds, using scale, anchored
 * position, alpha or colour. Reverse picks the direction: false runs From to To, true runs To to
 * From, and Trigger flips the direction and restarts the clock. Close plays the reverse run and
 * then deactivates the object, notifying notifyOnClose. At the end of a run the script can destroy
 * the object or itself, loop when cyclical is set, or hold at To for singleCycleInterval seconds
 * and then close.
 */
using UnityEngine;

public class FOGAnimation : MonoBehaviour
{
	public enum AnimationTransform
	{
		Translate, Scale, Alpha, Colour
	}

	public AnimationTransform AnimationType = AnimationTransform.Scale;
	public Vector3 From = Vector3.zero;
	public Vector3 To = Vector3.one;
	public bool useEditorTransform = true;
	public Vector3 CurrentTransform;
	[Header("")]
	public float animationTime = 0.5f;
	protected RectTransform containerRT;
	protected float animationStart;
	[SerializeField]
	protected bool Reverse;
	public bool PlayOnEnable = false;
	protected bool mustClose = false;
	public GameObject notifyOnClose;
	public bool destroyObjectOnFinish;
	public bool destroyScriptOnFinish;
	public bool cyclical = false;
	public float singleCycleInterval = 0f;

	public void Trigger()
	{
		Reverse = !Reverse;
		animationStart = Time.time;
	}
	
	void OnEnable()
	{
		mustClose = false;
		containerRT = this.gameObject.GetComponent<RectTransform>();
		switch( AnimationType )
		{
		case AnimationTransform.Scale:
			if( useEditorTransform ) From = containerRT.localScale;
			containerRT.localScale = From;
			break;
		case AnimationTransform.Translate:
			if( useEditorTransform ) From = containerRT.anchoredPosition;
			containerRT.anchoredPosition = From;
			break;
		}
		// Without PlayOnEnable, the clock starts two run lengths in the past and in reverse, so
		// the first Update lands straight on From as a run that has already finished.
		animationStart = PlayOnEnable ? Time.time : Time.time - 2f*animationTime;
		Reverse = PlayOnEnable ? false : true;
	}
	
	private void Update()
	{
		UnityEngine.UI.Graphic tempGraphic = GetComponent<UnityEngine.UI.Graphic>();
		if( Reverse )
		{
			// Lerp clamps its factor to the range 0 to 1. With animationTime 0.5, a quarter second
			// after the start gives the halfway value.
			CurrentTransform = Vector3.Lerp( To, From, ( Time.time - animationStart )/animationTime );
			switch( AnimationType )
			{
			case AnimationTransform.Scale:
				containerRT.localScale = CurrentTransform;
				break;
			case AnimationTransform.Translate:
				containerRT.anchoredPosition = CurrentTransform;
				break;
			case AnimationTransform.Alpha:
				if( tempGraphic )
				{
					Color tempColor = tempGraphic.color;
					// Alpha uses only the x of the lerped vector, while Colour uses x, y and z as
					// red, green and blue.
					tempColor.a = CurrentTransform.x;
					tempGraphic.color = tempColor;
				}
				break;
			case AnimationTransform.Colour:
				if( tempGraphic )
				{
					tempGraphic.color = new Color( CurrentTransform.x, CurrentTransform.y, CurrentTransform.z, tempGraphic.color.a );
				}
				break;
			}
			if( ( Time.time - animationStart ) > animationTime )
			{
				if( mustClose )
				{
					if( notifyOnClose ) notifyOnClose.SendMessage( "OnFOGAnimationClose" );
					// Deactivating the object stops updates, and OnEnable clears mustClose, so the
					// next enable starts fresh.
					this.gameObject.SetActive( false );
				}
				if( destroyObjectOnFinish )
				{
					Destroy( this.gameObject );
				}
				else if( destroyScriptOnFinish )
				{
					Destroy( this );
				}
				if( cyclical )
				{
					Trigger();
				}
			}
		}
		else
		{
			CurrentTransform = Vector3.Lerp( From, To, ( Time.time - animationStart )/animationTime );
			switch( AnimationType )
			{
			case AnimationTransform.Scale:
				containerRT.localScale = CurrentTransform;
				break;
			case AnimationTransform.Translate:
				containerRT.anchoredPosition = CurrentTransform;
				break;
			case AnimationTransform.Alpha:
				if( tempGraphic )
				{
					Color tempColor = tempGraphic.color;
					tempColor.a = CurrentTransform.x;
					tempGraphic.color = tempColor;
				}
				break;
			case AnimationTransform.Colour:
				if( tempGraphic )
				{
					tempGraphic.color = new Color( CurrentTransform.x, CurrentTransform.y, CurrentTransform.z, tempGraphic.color.a );
				}
				break;
			}
			if( ( Time.time - animationStart ) > animationTime )
			{
				if( destroyObjectOnFinish )
				{
					Destroy( this.gameObject );
				}
				else if( destroyScriptOnFinish )
				{
					Destroy( this );
				}

				if( cyclical && singleCycleInterval == 0f )
				{
					Trigger();
				}

				// For example, animationTime 0.5 with singleCycleInterval 2 holds at To and then
				// closes 2.5 seconds after the start.
				if( singleCycleInterval != 0f && ( Time.time - animationStart ) > animationTime + singleCycleInterval )
				{
					Close();
				}
			}
		}
	}

	public void Close()
	{
		Reverse = true;
		animationStart = Time.time;
		mustClose = true;
	}
}
