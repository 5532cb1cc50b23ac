// Stand-in for NGUI (tweens): UITweener, TweenTransform, TweenScale, TweenColor, UIButtonTween.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public delegate void OnFinished(UITweener tween);

	public Style style = Style.Once;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;

	float mFactor;
	float mDirection = 1f;


	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	// Back to the start of the current direction, applied at once.
	public void Reset()
	{
		mFactor = mDirection > 0f ? 0f : 1f;
		Sample(mFactor);
	}

	protected void Update()
	{
		// This advances by Time.deltaTime, so a time scale of zero stops the tween. NGUI's
		// UITweener ignores the time scale by default and advances by real time.
		mFactor += duration > 0f ? mDirection * Time.deltaTime / duration : mDirection;

		if (style == Style.Loop)
		{
			mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 2f - mFactor; mDirection = -mDirection; }
			else if (mFactor < 0f) { mFactor = -mFactor; mDirection = -mDirection; }
		}
		else if (mFactor >= 1f || mFactor <= 0f)
		{
			mFactor = mFactor >= 1f ? 1f : 0f;
			Sample(mFactor);
			enabled = false;
			if (onFinished != null) onFinished(this);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, null, SendMessageOptions.DontRequireReceiver);
			return;
		}
		Sample(mFactor);
	}

	protected abstract void Sample(float f);
}

public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;

	protected override void Sample(float f)
	{
		if (from == null || to == null) return;
		transform.position = Vector3.Lerp(from.position, to.position, f);
		transform.rotation = Quaternion.Slerp(from.rotation, to.rotation, f);
		transform.localScale = Vector3.Lerp(from.localScale, to.localScale, f);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = new Vector3(1f, 1f, 1f);
	public Vector3 to = new Vector3(1f, 1f, 1f);

	protected override void Sample(float f)
	{
		transform.localScale = Vector3.Lerp(from, to, f);
	}
}

public class TweenColor : UITweener
{
	public Color from = new Color(1f, 1f, 1f, 1f);
	public Color to = new Color(1f, 1f, 1f, 1f);

	protected override void Sample(float f)
	{
		// Only a UIWidget on this object takes the color, and without one the sample does nothing.
		// NGUI's TweenColor also tints the renderer's material or a light when there is no widget.
		UIWidget w = GetComponent<UIWidget>();
		if (w != null)
			w.color = new Color(from.r + (to.r - from.r) * f, from.g + (to.g - from.g) * f,
				from.b + (to.b - from.b) * f, from.a + (to.a - from.a) * f);
	}
}

// Plays the tweens on tweenTarget (its own object when unset); when the ones that end have ended,
// sends callWhenFinished to eventReceiver.
public class UIButtonTween : MonoBehaviour
{
	public enum Trigger { OnClick, OnPress }

	public GameObject tweenTarget;
	public Trigger trigger = Trigger.OnClick;
	public GameObject eventReceiver;
	public string callWhenFinished;

	int mPending;

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick) Play(true);
	}

	void OnPress(bool isPressed)
	{
		if (enabled && trigger == Trigger.OnPress) Play(isPressed);
	}

	public void Play(bool forward)
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		mPending = 0;
		foreach (UITweener t in go.GetComponents<UITweener>())
		{
			// A tween at rest starts over; a running one just turns to the asked direction.
			bool idle = !t.enabled;
			t.Play(forward);
			if (idle) t.Reset();
			if (t.style == UITweener.Style.Once)
			{
				t.onFinished = OnTweenFinished;
				mPending++;
			}
		}
		if (mPending == 0) Notify();
	}

	void OnTweenFinished(UITweener t)
	{
		t.onFinished = null;
		if (mPending > 0 && --mPending == 0) Notify();
	}

	void Notify()
	{
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, null, SendMessageOptions.DontRequireReceiver);
	}
}
