/// <summary>
/// One inspector row of MenuController's property watch list.
/// </summary>
[System.Serializable]
public class UIPropertyWatch {
	public string name;
	public string value;
}
