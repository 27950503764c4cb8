using System;

[Serializable]
public class FriendRequestCallBackData
{
	public int code;
	public FriendRequestCallBackDataRoot data;
}

[Serializable]
public class FriendRequestCallBackDataRoot
{
	public bool autoAccepted;
}
