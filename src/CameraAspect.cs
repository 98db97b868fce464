/*
 * Fits the camera to the screen shape every frame by setting its Z position and orthographic size.
 * Each Vector2 holds the Z value in x and the size in y. Web player builds use a fixed pair, and
 * other builds blend between the 4:3, 3:2 and 16:9 pairs according to width divided by height.
 */
using UnityEngine;

public class CameraAspect : MonoBehaviour
{
	public Vector2 _16x9SizeAndZ;
	public Vector2 _3x2SizeAndZ;
	public Vector2 _4x3SizeAndZ;
	public Vector2 WebVersionSizeAndZ;

	protected Camera cam;
	protected Transform tfm;

	private void Start()
	{
		cam = this.gameObject.GetComponent<Camera>();
		tfm = this.gameObject.transform;
	}
	
	private void Update()
	{
        if (Application.isWebPlayer)
        {
            tfm.position = new Vector3(tfm.position.x, tfm.position.y, WebVersionSizeAndZ.x);
            cam.orthographicSize = WebVersionSizeAndZ.y;
        }
        else
        {
            float aspectRatio = (float)Screen.width / Screen.height;
            float lerpVal;
            Vector2 currSizeAndZ;
            // For example, an aspect of 1.4 gives (1.4 − 1.333) / (1.5 − 1.333) ≈ 0.4 of the way
            // from the 4:3 pair to the 3:2 pair. Lerp clamps its factor, so screens wider than
            // 16:9 keep the 16:9 values.
            if (aspectRatio < 3f / 2f)
            {
                lerpVal = (aspectRatio - (4f / 3f)) / ((3f / 2f) - (4f / 3f));
                currSizeAndZ = Vector2.Lerp(_4x3SizeAndZ, _3x2SizeAndZ, lerpVal);
            }
            else
            {
                lerpVal = (aspectRatio - (3f / 2f)) / ((16f / 9f) - (3f / 2f));
                currSizeAndZ = Vector2.Lerp(_3x2SizeAndZ, _16x9SizeAndZ, lerpVal);
            }

            tfm.position = new Vector3(tfm.position.x, tfm.position.y, currSizeAndZ.x);
            cam.orthographicSize = currSizeAndZ.y;
        }
	}
}
