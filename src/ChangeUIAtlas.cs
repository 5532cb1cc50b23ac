/*
 * Editor context-menu tools for atlases and fonts. Two of them swap every UISprite that uses one
 * atlas, or every UILabel that uses one font, over to a replacement. The other two tally which
 * atlases and fonts the scene's sprites and labels use. Each action gets all loaded objects of its
 * type through FindObjectsOfType, walks them once and logs counts.
 */
using UnityEngine; 
using System.Collections.Generic;

/// <summary>
/// Holds the source and target atlas for changeAtlas. It is serializable so both fields can be set
/// in the Inspector.
/// </summary>
[System.Serializable]
public class AtlasClass
{
	public UIAtlas from;
	public UIAtlas to;
	
	public AtlasClass() {}
}

[System.Serializable]
public class FontClass
{
	public UIFont from;
	public UIFont to;
	
	public FontClass() {}
}


public class ChangeUIAtlas : MonoBehaviour
{
	public AtlasClass atlasClass;
	public FontClass fontClass;
	
	/// <summary>
	/// These map an atlas or font name to the number of sprites or labels that use it. They are
	/// only filled by the check actions.
	/// </summary>
	private Dictionary<string, int> atlasMaps = new Dictionary<string, int>();
	private Dictionary<string, int> fontMaps = new Dictionary<string, int>();
	
	[ContextMenu("Change Atlas")]
	private void changeAtlas()
	{
		UISprite[] allSprites = (UISprite[])GameObject.FindObjectsOfType(typeof(UISprite));
		int otherCount = 0;
		int matchCount = 0;

        Debug.Log("Total Sprite:" + allSprites.Length);
		
		for(int s = 0;s < allSprites.Length;s++)
		{
			// This compares atlas references, so a different atlas that has the same name does not
			// match. Matched and unmatched counts always add up to the total that was logged.
			if(allSprites[s].atlas == atlasClass.from)
			{
				allSprites[s].atlas = atlasClass.to;
				matchCount++;
			}else{
				otherCount++;
			}
		}
		Debug.Log("Using Target Atlas:" + matchCount);
		Debug.Log("Not using Target Atlas:" + otherCount);
	}
	
		
	[ContextMenu("Change Font")]
	private void changeFonts()
	{
		UILabel[] allLabels = (UILabel[])GameObject.FindObjectsOfType(typeof(UILabel));
		int otherCount = 0;
		int matchCount = 0;
		
        Debug.Log("Total Font:" + allLabels.Length);
		
		for(int s = 0;s < allLabels.Length;s++)
		{
			if(allLabels[s].font == fontClass.from)
			{
				allLabels[s].font = fontClass.to;
				matchCount++;
			}else{
				otherCount++;
			}
		}
		Debug.Log("Using Target Font:" + matchCount);
		Debug.Log("Not using Target Font:" + otherCount);
	}
	
	[ContextMenu("Checking using Atlas in Scene")]
	private void checkAtlas()
	{
		// The dictionary is recreated on every run, so counts from an earlier check are not added
		// to the new ones.
		atlasMaps = new Dictionary<string, int>();
		
		UISprite[] allSprites = (UISprite[])GameObject.FindObjectsOfType(typeof(UISprite));
		
		for(int s = 0;s < allSprites.Length;s++)
		{
			if(!atlasMaps.ContainsKey(allSprites[s].atlas.name))
			{
				atlasMaps.Add(allSprites[s].atlas.name, 0);
			}
			atlasMaps[allSprites[s].atlas.name]++;
		}
		
		// The order of the logged lines follows dictionary enumeration, not sprite order.
		foreach(KeyValuePair<string, int> kvp in atlasMaps)
		{
			Debug.Log(kvp.Key + " Total:" + kvp.Value);
		}
	}
	
	[ContextMenu("Checking using Font in Scene")]
	private void checkFont()
	{
		// Resetting here means each run reports only the labels in the current scene.
		fontMaps = new Dictionary<string, int>();
		
		UILabel[] allLabels = (UILabel[])GameObject.FindObjectsOfType(typeof(UILabel));
		
		for(int s = 0;s < allLabels.Length;s++)
		{
			if(!fontMaps.ContainsKey(allLabels[s].font.name))
			{
				fontMaps.Add(allLabels[s].font.name, 0);
			}
			fontMaps[allLabels[s].font.name]++;
		}
		
		foreach(KeyValuePair<string, int> kvp in fontMaps)
		{
			Debug.Log(kvp.Key + " Total:" + kvp.Value);
		}
	}
}
