/*
 * Serializable holder of four public integers, with no logic or validation.
 */
using System;

[Serializable]
public class BillExchangeCoinData
{
    public int purchased;

    public int total;

    public int cost;

    public int balance;
}
