/*
 * Server locations plus default and pending strings that start empty rather than null.
 */
using System;

[Serializable]
public class PvpServerData_data
{
	public SinglePvpServerData[] locations;

	public string defaultLocation = string.Empty;

	public string pendingDomain = string.Empty;
}
