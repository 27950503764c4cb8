/*
 * Response wrapper carrying a result code and the PvP server data.
 */
using System;

[Serializable]
public class PvpServerData
{
	public int code;

	public PvpServerData_data data;
}
