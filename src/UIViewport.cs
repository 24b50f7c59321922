using UnityEngine;
 
/// <summary>
/// Attaching this script to a camera will make it use up the specified screen rectangle.
/// Link it to an object by setting 'topLeft' and 'bottomRight' variables.
/// </summary>

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Normalizes screen points to 0..1 viewport units, with the bottom edge taken from
			// bottomRight because screen y grows upward. For an 800x600 screen with tl at
			// (200,450) and br at (600,150), the rect is (0.25,0.25,0.5,0.5).
			Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height, (br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);
			float size = fullSize * rect.height;

			// Assigned only on change, so an unchanged rect is not rewritten every frame.
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
