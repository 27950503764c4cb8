namespace ELNONEX.UI.Views
{
    public class LocalizationTableReference
    {
        /// <summary>
        /// Ids of the friend list texts in the language file.
        /// </summary>
        public enum Table_UI
        {
            Friends_Mng_Already_Friended
        }
    }
}
