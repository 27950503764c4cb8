/*
 * YAML entry giving a consideration's raw parameter value by parameter id.
 */
namespace ELNONEX.AI.Utility.Data
{
    public class ConsiderationParameter
    {
        public int id { get; set; }
        public object value { get; set; }
    }
}
