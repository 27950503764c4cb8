/// <summary>
/// Product sku with its change list. PostProcess forwards to each change and skips a null list;
/// IAPSettings reads the first change's m_data.
/// </summary>
[System.Serializable]
public class SingleIapProductData
{
    public string sku;

    public SingleIapPdtChangesData[] changes;

    public SingleIapProductData()
    {
    }

    public void PostProcess()
    {
        if (this.changes != null)
        {
            for (int i = 0; i < this.changes.Length; i++)
            {
                this.changes[i].PostProcess();
            }
        }
    }
}
