/*
 * Holds a numeric code and a loosely typed Hashtable payload.
 */
using System.Collections;

public class ExchangeErrorDataRoot
{
	public int code;
	public Hashtable data;

	public ExchangeErrorDataRoot()
	{

	}
}
