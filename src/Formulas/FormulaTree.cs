/*
 * Holds a parsed formula's root node and lists its nodes either in pre-order or by position in the
 * source text.
 */
using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Trees;

namespace Renlerio.CalcEngine.Formulas
{
    public class FormulaTree
    {
        public FormulaNode Root { get; set; }

        /// <summary>
        /// OrderBy is a stable sort, so nodes whose spans start at the same position keep their
        /// pre-order place, a parent before its children.
        /// </summary>
        public IEnumerable<FormulaNode> GetNodesBySourceOrder()
        {
            return TraversePreOrder()
                .OrderBy(n => n.SourceSpan.Start);
        }

        public override string ToString()
        {
            return
                Root.Print(
                    n => n.Children);
        }

        /// <summary>
        /// The callback-based traversal on Root is collected into a list, so every node is visited
        /// before anything is returned.
        /// </summary>
        internal IEnumerable<FormulaNode> TraversePreOrder()
        {
            var orderedNodes = new List<FormulaNode>();
            Root.TraversePreOrder(n => orderedNodes.Add(n));
            return orderedNodes;
        }
    }
}
