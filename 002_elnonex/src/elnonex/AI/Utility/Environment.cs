/*
 * Class with no members in the utility AI namespace.
 */
namespace ELNONEX.AI.Utility
{
	public class Environment
	{
	}
}
