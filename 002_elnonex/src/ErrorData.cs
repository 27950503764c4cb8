/*
 * Serializable classes with public fields only: a server error (a numeric code wrapping a name and
 * description) and three integer currency settings.
 */
using System;

[Serializable]
public class CommonServerErrorDataRoot
{
    public int code;
    public CommonServerErrorData data;
}

[Serializable]
public class CommonServerErrorData
{
    public string name;
    public string description;
}

[Serializable]
public class CurrencyData
{
    public int startAmount;
    public int multiplyBy;
    public int divideBy;
}
