// Stand-in for NGUI (controls): UIScrollBar, UISlider, UIDraggableCamera, UIDragCamera, UIGrid, UICamera.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	public delegate void OnScrollBarChange(UIScrollBar sb);

	public OnScrollBarChange onChange;

	float mScroll;

	public float scrollValue
	{
		get { return mScroll; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mScroll) return;
			mScroll = v;
			if (onChange != null) onChange(this);
		}
	}
}

// The foreground bar is scaled to sliderValue of fullSize.
public class UISlider : MonoBehaviour
{
	public Transform foreground;
	public Vector2 fullSize = new Vector2(200f, 20f);

	float mValue = 1f;

	public float sliderValue
	{
		get { return mValue; }
		set
		{
			mValue = Mathf.Clamp01(value);
			if (foreground != null) foreground.localScale = new Vector3(fullSize.x * mValue, fullSize.y, 1f);
		}
	}
}

// Dragging moves the camera against the drag, so the content follows the finger.
public class UIDraggableCamera : MonoBehaviour
{
	public Vector2 scale = new Vector2(1f, 1f);

	public void Drag(Vector2 delta)
	{
		transform.localPosition -= new Vector3(delta.x * scale.x, delta.y * scale.y, 0f);
	}
}

public class UIDragCamera : MonoBehaviour
{
	public UIDraggableCamera draggableCamera;

	void OnDrag(Vector2 delta)
	{
		if (enabled && draggableCamera != null) draggableCamera.Drag(delta);
	}
}

// Lays out the active children in cells, left to right then downwards (or the other way round).
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public bool repositionNow = false;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		int x = 0;
		int y = 0;
		foreach (Transform t in transform)
		{
			if (hideInactive && !t.gameObject.active) continue;
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -y * cellHeight, z)
				: new Vector3(cellWidth * y, -x * cellHeight, z);
			if (++x == maxPerLine)
			{
				x = 0;
				y++;
			}
		}
	}
}

// The game only switches it on and off; clicks come from the host as OnClick/OnPress messages.
public class UICamera : MonoBehaviour
{
}
