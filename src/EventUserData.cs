/// <summary>
/// Holds a user_name and a user_passwd, both as plain strings.
/// </summary>
public class EventUserData
{
    public string user_name;
    public string user_passwd;
}
