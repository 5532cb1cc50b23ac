// Stand-in for NGUI (widgets): UIWidget, UILabel, UISprite, UISlicedSprite, UIAtlas, UIFont, TypewriterEffect.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = new Color(1f, 1f, 1f, 1f);
}

public class UILabel : UIWidget
{
	public UIFont font;
	public string text = "";
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;

	// Scales the widget to the size of its sprite in the atlas.
	public void MakePixelPerfect()
	{
		UIAtlas.Sprite sp = atlas != null ? atlas.GetSprite(spriteName) : null;
		if (sp == null) return;
		transform.localScale = new Vector3(Mathf.Round(sp.outer.width), Mathf.Round(sp.outer.height), transform.localScale.z);
	}
}

public class UISlicedSprite : UISprite
{
}

public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite
	{
		public string name;
		public Rect outer;
	}

	public List<Sprite> spriteList = new List<Sprite>();
	public UIAtlas replacement;

	public Sprite GetSprite(string name)
	{
		if (replacement != null) return replacement.GetSprite(name);
		foreach (Sprite s in spriteList)
			if (s.name == name) return s;
		return null;
	}
}

public class UIFont : MonoBehaviour
{
	public UIAtlas atlas;
	public UIFont replacement;
}

// Reveals the label's text a few characters at a time, then removes itself.
public class TypewriterEffect : MonoBehaviour
{
	public int charsPerSecond = 40;

	UILabel mLabel;
	string mText;
	string mShown;
	float mTime;

	void Update()
	{
		if (mLabel == null) mLabel = GetComponent<UILabel>();
		if (mLabel == null)
		{
			Destroy(this);
			return;
		}
		// Text set from outside while typing starts the effect over with the new text.
		if (mText == null || mLabel.text != mShown)
		{
			mText = mLabel.text ?? "";
			mTime = 0f;
		}
		else mTime += Time.deltaTime;

		int n = System.Math.Min(mText.Length, (int)(mTime * charsPerSecond));
		mShown = mText.Substring(0, n);
		mLabel.text = mShown;
		if (n == mText.Length) Destroy(this);
	}
}
