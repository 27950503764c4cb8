using System;

[Serializable]
public class FriendRemoveData
{
	public int code;
	public FriendRemoveDataRoot data;
}

[Serializable]
public class FriendRemoveDataRoot
{
	public int accessTime;
	public string appDisplayName;
	public bool autoAppDisplayName;
	public bool autoUsername;
	public string avatar;
	public string email;
	public long userId;
	public string username;
	public bool valid;
}
