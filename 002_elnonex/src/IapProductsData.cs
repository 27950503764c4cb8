/// <summary>
/// Product list whose PostProcess forwards to each product in order. A missing array is skipped,
/// but each element must be non-null.
/// </summary>
[System.Serializable]
public class IapProductsData
{
    public SingleIapProductData[] products;

    public IapProductsData()
    {
    }

    public void PostProcess()
    {
        if (this.products != null)
        {
            for (int i = 0; i < this.products.Length; i++)
            {
                this.products[i].PostProcess();
            }
        }
    }
}
