/*
 * YAML entry setting an action parameter's value by parameter id.
 */
namespace ELNONEX.AI.Utility.Data
{
    public class ActionParameter
    {
        public int id { get; set; }
        public object value { get; set; }
    }
}
