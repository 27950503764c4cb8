namespace ELNONEX
{
    /// <summary>
    /// Ids of the generic currency names in the language file.
    /// </summary>
    public enum EnUiString
    {
        GENERIC_HC,
        GENERIC_SC
    }
}
