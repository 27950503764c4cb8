/*
 * Serializable wrapper pairing an integer code with a BillExchangeCoinData payload.
 */
using System;

[Serializable]
public class BillExchangeCoinDataRoot
{
	public int code;

	public BillExchangeCoinData data;
}
