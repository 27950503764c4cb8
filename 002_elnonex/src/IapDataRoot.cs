/// <summary>
/// Response wrapper whose PostProcess forwards into the product data, so data must be non-null.
/// </summary>
[System.Serializable]
public class IapDataRoot
{
    public int code;

    public IapProductsData data;

    public IapDataRoot()
    {
    }

    public void PostProcess()
    {
        this.data.PostProcess();
    }
}
