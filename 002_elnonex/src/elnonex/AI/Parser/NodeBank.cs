/*
 * Maps XML element names to node classes and classifies each class by its direct base type. The
 * constructor registers four names from the Composites namespace and the Not and Success
 * decorators; BehaviorParser.addNodeBank adds entries or replaces existing ones.
 */
namespace ELNONEX.AI.Parser
{
    using Composites;
    using Decorators;
    using System.Collections.Generic;
    using System;
    using Core;


    public class NodeBank
    {
        public Dictionary<string, NodeBankInfo> Types { get; private set; }

        public NodeBank()
        {
            Types = new Dictionary<string, NodeBankInfo>();

            // Composites
            Types["Sequence"] = new NodeBankInfo( typeof( Sequence ) );
            Types["Selector"] = new NodeBankInfo( typeof( Selector ) );
            Types["Repeat"] = new NodeBankInfo( typeof( Repeat ) );
            Types["RepeatForever"] = new NodeBankInfo( typeof( RepeatForever ) );

            // Decorators

            Types["Not"] = new NodeBankInfo( typeof( Not ) );
            Types["Success"] = new NodeBankInfo( typeof( Success ) );
        }
    }

    public struct NodeBankInfo
    {
        public Type NodeClass;
        public NodeType AINodeType;

        public NodeBankInfo( Type type )
        {
            NodeClass = type;

            // Only the immediate base is checked, so a class deriving from a subclass of
            // CompositeNode or DecoratorNode is classified as Action.
            if( type.BaseType == typeof( CompositeNode ) )
            {
                AINodeType = NodeType.Composite;
            }
            else if( type.BaseType == typeof( DecoratorNode ) )
            {
                AINodeType = NodeType.Decorator;
            }
            else
            {
                // Every other type falls back to Action, and the parser then casts its instance to
                // Node.
                AINodeType = NodeType.Action;
            }
        }


        public enum NodeType
        {
            Action,
            Decorator,
            Composite
        }
    }
}
