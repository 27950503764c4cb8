/*
 * Behaviour-tree node that starts the role parsed from the "role" parameter on the vehicle and
 * succeeds. It fails when the role is -1 or there is no vehicle data.
 */
using ELNONEX.AI.Core;

namespace ELNONEX.AI
{
	public class SwapRoles : Node
	{

		private int m_role;

		public override bool SetParameter(string name, string value)
		{
			if (name == "role")
			{
				return RoleParser.TryParse(value, out m_role);
			}
			return false;
		}

		protected override NodeResult OnUpdate(AiData data)
		{
			if (m_role == -1)
			{
				return NodeResult.Failure;
			}

			VehicleAIData vehicleData = (VehicleAIData)data.Data;
			if (vehicleData == null)
			{
				return NodeResult.Failure;
			}

			vehicleData.StartRole(m_role, true, true);
			return NodeResult.Success;
		}
	}
}
