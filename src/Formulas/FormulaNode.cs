/*
 * Builds and walks a formula syntax tree in which each node holds a token, a node kind, an
 * optional result type, two aggregate flags, a source span and an optional list of child nodes.
 * Every public constructor funnels into the private one, which turns an empty params array into a
 * null Children list, so a leaf is a node whose Children is null. ChangeType derives a retyped
 * copy of a node, and TraversePreOrder visits a node and then its whole subtree depth-first.
 */
using Renlerio.Core.Serialization.Converters;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.CalcEngine.Formulas
{

    public class FormulaNode
    {
        /// <summary>
        /// Default constructor, meant for deserialization
        /// </summary>
        public FormulaNode()
        { }

        public FormulaNode(FormulaNodeType nodeType, string token, (int Start, int Length) sourceSpan, params FormulaNode[] children)
            : this(nodeType, token, valueType: null, false, false, sourceSpan, children)
        { }

        public FormulaNode(FormulaNodeType nodeType, string token, Type valueType, (int Start, int Length) sourceSpan, params FormulaNode[] children)
            : this(nodeType, token, valueType, false, false, sourceSpan, children)
        { }

        public FormulaNode(FormulaNodeType nodeType, string token, bool isAggregateFunction, bool isAggregateArgument, (int Start, int Length) sourceSpan, params FormulaNode[] children)
            : this(nodeType, token, valueType: null, isAggregateFunction, isAggregateArgument, sourceSpan, children)
        { }

        /// <summary>
        /// An empty children array becomes null rather than an empty list, which is why
        /// TraversePreOrder checks for null before recursing.
        /// </summary>
        public FormulaNode(FormulaNodeType nodeType, string token, Type valueType, bool isAggregateFunction, bool isAggregateArgument, (int Start, int Length) sourceSpan, params FormulaNode[] children)
            : this(nodeType, token, valueType, isAggregateFunction, isAggregateArgument, sourceSpan, children.Length > 0 ? children.ToList() : null)
        { }

        /// <summary>
        /// Nodes built through this overload get the default span (0, 0) and both aggregate flags
        /// set to false.
        /// </summary>
        public FormulaNode(FormulaNodeType nodeType, string token, Type valueType, params FormulaNode[] children)
            : this(nodeType, token, valueType, false, false, default, children.Length > 0 ? children.ToList() : null)
        { }

        /// <summary>
        /// Stores the given list reference as is, so the list passed in by ChangeType ends up
        /// shared between nodes rather than copied.
        /// </summary>
        private FormulaNode(FormulaNodeType nodeType, string token, Type valueType, bool isAggregateFunction, bool isAggregateArgument, (int Start, int Length) sourceSpan, List<FormulaNode> children)
        {
            this.NodeType = nodeType;
            this.Token = token;
            this.ValueType = valueType;
            this.IsAggregateFunction = isAggregateFunction;
            this.IsAggregateArgument = isAggregateArgument;
            this.SourceSpan = sourceSpan;
            this.Children = children;
        }

        public string Token { get; set; }

        public FormulaNodeType NodeType { get; set; }

        [JsonConverter(typeof(SimpleTypeConverter))]
        public Type ValueType { get; set; }

        public bool IsAggregateFunction { get; set; }

        public bool IsAggregateArgument { get; set; }

        /// <summary>
        /// Null for a leaf node, so any code walking the tree must check for null before iterating.
        /// </summary>
        public List<FormulaNode> Children { get; set; }

        /// <summary>
        /// Original span for formula node.
        /// </summary>
        internal (int Start, int Length) SourceSpan { get; set; }

        /// <summary>
        /// Returns a new node with the new kind and value type; the token, flags, span and the same
        /// Children list instance carry over, so adding or removing children on one node changes
        /// the other.
        /// </summary>
        public FormulaNode ChangeType(FormulaNodeType newNodeType, Type newValueType)
            => new FormulaNode(newNodeType, this.Token, newValueType, this.IsAggregateFunction, this.IsAggregateArgument, this.SourceSpan, this.Children);

        /// <summary>
        /// Single-character tokens are wrapped in parentheses, e.g. token "+" prints as "(+)",
        /// while a token "SUM" flagged as an aggregate function prints as "SUM (aggr func)".
        /// </summary>
        public override string ToString() => $"{(Token.Length > 1 ? Token : $"({Token})")}{(IsAggregateFunction ? " (aggr func)" : string.Empty)}{(IsAggregateArgument ? " (aggr arg)" : string.Empty)}";

        /// <summary>
        /// Applies the action to this node before recursing into each child in list order, so a
        /// parent is always visited before any of its descendants.
        /// </summary>
        internal void TraversePreOrder(Action<FormulaNode> nodeAction)
        {
            nodeAction(this);

            if (Children != null)
            {
                foreach (var child in Children)
                {
                    child.TraversePreOrder(nodeAction);
                }
            }
        }
    }


}
