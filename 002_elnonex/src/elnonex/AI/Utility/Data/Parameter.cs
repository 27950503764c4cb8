/*
 * YAML definition of a parameter: its id, name and the ParameterType of its values.
 */
namespace ELNONEX.AI.Utility.Data
{
	public class Parameter : IDable
    {
        private ParameterType m_type;
        public int id { get; set; }
        public string name { get; set; }
        public ParameterType type { get { return m_type; } set { m_type = value; } }
        public int getId() { return id; }
    }
}
