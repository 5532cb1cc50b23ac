using UnityEngine;

/// <summary>
/// Attach this to the slider in order to and make it move the draggable camera.
/// </summary>

public class CameraSlider : MonoBehaviour
{
	public UIDraggableCamera draggableCamera;
	public UIScrollBar scrollBar;
	public float dragFactor = 100f;
	
	private float _oldValue;
	
	void Start()
	{
		if (scrollBar != null) 
		{
			scrollBar.onChange += this.OnChange;

			// Seeds the old value so the first change is measured from the starting position.
			_oldValue = scrollBar.scrollValue;
		}
	}
	
	void OnChange (UIScrollBar sb)
	{
		if (draggableCamera != null)
		{
			// A 0.1 change with dragFactor 100 drags the camera 10 units on y.
			float diff = sb.scrollValue-_oldValue;
			
			draggableCamera.Drag( new Vector2(0f,diff*dragFactor) );
			_oldValue = sb.scrollValue;
		}
	}
}
