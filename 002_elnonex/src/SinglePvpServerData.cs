/*
 * One server location's name, display label and ping, all kept as strings.
 */
using System;

[Serializable]
public class SinglePvpServerData
{
	public string name;

	public string label;

	public string ping;
}
