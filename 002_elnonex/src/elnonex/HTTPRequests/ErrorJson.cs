/*
 * Serializable shapes for parsing JSON error replies: either a bare code, or a code with name and
 * description.
 */
namespace ELNONEX.HTTPRequests
{
	[System.Serializable]
	public class ErrorCodeJson
	{
		public int code;
	}

	[System.Serializable]
	public class ErrorJson
	{
		public int code;
		public ErrorData data;
	}

	[System.Serializable]
	public class ErrorData
	{
		public string name;
		public string description;
	}
}
