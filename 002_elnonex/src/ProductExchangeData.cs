/// <summary>
/// Exchange response with a code, plus purchased, total, cost and balance as integers.
/// </summary>
[System.Serializable]
public class ExchangeDataRoot
{
    public int code;
    public ExchangeData data;
}

[System.Serializable]
public class ExchangeData
{
    public int purchased;
    public int total;
    public int cost;
    public int balance;
}
