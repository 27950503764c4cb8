/*
 * YAML entry replacing a consideration parameter's value by parameter id.
 */
namespace ELNONEX.AI.Utility.Data
{
    public class ParameterOverride
    {
        public int id { get; set; }
        public object value { get; set; }
    }
}
