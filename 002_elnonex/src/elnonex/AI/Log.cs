/*
 * Node that accepts a msg parameter and returns success on every update, whatever the AI data
 * holds.
 */
using ELNONEX.AI.Core;
using UnityEngine;

namespace ELNONEX.AI
{
    public class Log : Node
    {
        string m_msg;

        public override bool SetParameter(string name, string value)
        {
            if(name == "msg")
            {
                m_msg = value;
                return true;
            }

            return false;
        }

        protected override NodeResult OnUpdate(AiData data)
        {
            return NodeResult.Success;
        }
    }
}
