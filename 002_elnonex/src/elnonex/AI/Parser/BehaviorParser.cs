/*
 * Builds a behavior tree from XML text, either passed in or loaded as a text asset under the AI
 * resource folder. The single root element is parsed recursively: each element name is looked up
 * in the node bank, its attributes go to the node's SetParameter, and its child elements become
 * the node's children. Actions must have no children, decorators exactly one and composites at
 * least one. Any failure logs a message and yields null for both the tree and the root node.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;
using ELNONEX.UI;
using ELNONEX.Utils;


namespace ELNONEX.AI.Parser
{
    public class BehaviorParser
    {
        private NodeBank m_nodeBank;

        public BehaviorParser()
        {
            m_nodeBank = new NodeBank();
        }

        public void addNodeBank <T>( string actionName = null )
        {
            var type = typeof( T );
            // Defaults to the class name without namespace; registering an existing name replaces
            // the earlier entry, built-in ones included.
            if( actionName == null ) actionName = type.Name;

            m_nodeBank.Types[actionName] = new NodeBankInfo( type );
        }

        private const string RESOURCE_PATH = "AI/";

        public Core.BehaviorTree CreateFromResource( string resourceName, out Core.Node rootNode )
        {
            var textAsset = Services.Get<ResourceManager>().Load( RESOURCE_PATH + resourceName ) as TextAsset;
            if( textAsset == null )
            {
                rootNode = null;
                RiDebug.Log( "AI asset doesn't exist '" + resourceName + "'" );
                return null;
            }

            return CreateFromText( textAsset.text, out rootNode );
        }

        public Core.BehaviorTree CreateFromText( string text, out Core.Node rootNode )
        {
            if( text == null || text.Length == 0 )
            {
                rootNode = null;
                RiDebug.Log( "AI text is null" );
                return null;
            }

            var xml = new XmlTextReader( new System.IO.StringReader( text ) );
            // With no resolver, external DTDs and entities are not fetched while loading.
            xml.XmlResolver = null;
            var doc = new XmlDocument();
            // Malformed XML throws here instead of returning null.
            doc.Load( xml );

            // An XML declaration or top-level comment also counts as a child node, so text
            // containing one fails this check.
            if( doc.ChildNodes.Count != 1 )
            {
                rootNode = null;
                RiDebug.Log( "Expected only 1 root xml node, got " + doc.ChildNodes.Count );
                return null;
            }

            var tree = new Core.BehaviorTree();
            // The same tree instance is passed to every decorator and composite constructor;
            // ParseNode never replaces it.
            rootNode = ParseNode( doc.ChildNodes[0], ref tree );

            if( rootNode == null )
            {
                return null;
            }

            return tree;
        }


        private Core.Node ParseNode( XmlNode xml, ref Core.BehaviorTree tree )
        {
            // Lookup is by exact, case-sensitive element name.
            if( !m_nodeBank.Types.ContainsKey( xml.Name ) )
            {
                RiDebug.LogError( "Unknown node type '" + xml.Name + "'" );
                return null;
            }

            var info = m_nodeBank.Types[xml.Name];

            if( info.AINodeType == NodeBankInfo.NodeType.Action )
            {
                // Comment nodes count here, so an action containing a comment is rejected.
                if( xml.ChildNodes.Count > 0 )
                {
                    RiDebug.Log( "Node type '" + xml.Name + "' is an Action but xml data has childern, expected 0." );
                    return null;
                }

                // Actions are created through a parameterless constructor and never receive the
                // tree.
                var actionNode = (Core.Node)Activator.CreateInstance( info.NodeClass );
                if( !SetParameters( actionNode, xml ) )
                {
                    return null;
                }

                return actionNode;
            }

            if( info.AINodeType == NodeBankInfo.NodeType.Decorator )
            {
                // A lone comment child passes this count and then fails in ParseNode as an unknown
                // '#comment' node type.
                if( xml.ChildNodes.Count != 1 )
                {
                    RiDebug.Log( "Node type '" + xml.Name + "' is an Decoractor but xml data has " + xml.ChildNodes.Count + " childern, expected 1." );
                    return null;
                }

                var args = new object[] { tree };
                var decoractor = (Core.DecoratorNode)Activator.CreateInstance( info.NodeClass, args );
                if( !SetParameters( decoractor, xml ) )
                {
                    return null;
                }

                var child = ParseNode( xml.ChildNodes[0], ref tree );
                if( child == null )
                {
                    return null;
                }
                decoractor.SetChild( child );

                return decoractor;
            }

            // Any registered type that is neither Action nor Decorator is handled as a composite.
            if( xml.ChildNodes.Count == 0 )
            {
                RiDebug.Log( "Node type '" + xml.Name + "' is an Composite but xml data doesn't have childern, expected more than 0." );
                return null;
            }

            var argss = new object[] { tree };
            Core.CompositeNode composite = (Core.CompositeNode)Activator.CreateInstance( info.NodeClass, argss );

            if( !SetParameters( composite, xml ) )
            {
                return null;
            }

            for( int i = 0; i < xml.ChildNodes.Count; ++i )
            {
                var childNode = xml.ChildNodes[i];

                // Comments are skipped, so a composite whose children are all comments is built
                // with no children.
                if( childNode.Name == "#comment" )
                {
                    continue;
                }

                var child = ParseNode( childNode, ref tree );
                if( child == null )
                {
                    return null;
                }
                composite.AddChild( child );
            }

            return composite;
        }

        /// <summary>
        /// Attributes are applied in document order; the first refused one stops parsing, leaving
        /// earlier values already set on the node.
        /// </summary>
        private bool SetParameters( Core.Node node, XmlNode xml )
        {
            foreach( XmlAttribute attrib in xml.Attributes )
            {
                if( !node.SetParameter( attrib.Name, attrib.Value ) )
                {
                    RiDebug.Log( "Bad parameter in AI script \"" + attrib.Name + " : \"" + attrib.Value + "\" for node \"" + xml.Name + "\"" );
                    return false;
                }
            }

            return true;
        }
    }
}
