/*
 * Response shapes: CodeData carries only a code, while NewVersionAvailableDataRoot nests data and
 * then details, which hold the app_url values for Android and iOS.
 */
namespace ELNONEX.HTTPRequests{
	[System.Serializable]
	public class CodeData
	{
	    public int code;
	}

	[System.Serializable]
	public class NewVersionAvailableDataRoot
	{
	    public NewVersionAvaliableData data;
	}

	[System.Serializable]
	public class NewVersionAvaliableData
	{
	    public AppUrlData details;
	}

	[System.Serializable]
	public class AppUrlData
	{
	    public string app_url_android;
	    public string app_url_ios;
	}
}
