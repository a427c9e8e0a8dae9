/*
 * Builds a small formula tree by hand and checks its indented printing, source-order listing and
 * ChangeType, plus the printing of diagnostic trees with results and tick counts. Each node
 * carries a (start, length) span in the formula text, so the ordering test can be worked out from
 * the numbers.
 */
using System.Collections.Generic;
using System.Linq;
using Renlerio.CalcEngine.Diagnostics;
using Renlerio.CalcEngine.Formulas;
using Xunit;

namespace Renlerio.CalcEngine.Abstractions.Tests
{
    public class FormulaTreeTests
    {
        // "COUNT([Doors.Width]) + 2"
        private static FormulaTree Tree() => new FormulaTree
        {
            Root = new FormulaNode(FormulaNodeType.Operation, "+", (21, 1),
                new FormulaNode(FormulaNodeType.Function, "COUNT", true, false, (0, 20),
                    new FormulaNode(FormulaNodeType.Property, "[Doors.Width]", false, true, (6, 13))),
                new FormulaNode(FormulaNodeType.Constant, "2", typeof(int), (23, 1)))
        };

        [Fact]
        public void ToStringPrintsIndentedNodes()
        {
            // Spans match "COUNT([Doors.Width]) + 2": "+" at 21 with length 1, COUNT covering 0–19
            // (20 chars), the argument at 6 with length 13, and "2" at 23. The COUNT node's flags
            // print as "aggr func" and the argument's as "aggr arg"; operations print inside
            // parentheses.
            Assert.Equal(
                "(+)\r\n" +
                "   COUNT (aggr func)\r\n" +
                "      [Doors.Width] (aggr arg)\r\n" +
                "   (2)",
                Tree().ToString());
        }

        [Fact]
        public void GetNodesBySourceOrderSortsByStartKeepingParentsFirst()
        {
            var tree = Tree();
            tree.Root.Children[0].Children.Add(new FormulaNode(FormulaNodeType.Constant, "1", typeof(int), (0, 1)));

            // The added "1" starts at 0 like COUNT, and the parent wins the tie. Sorting by start
            // then gives 0, 0, 6, 21, 23.
            Assert.Equal(new[] { "COUNT", "1", "[Doors.Width]", "+", "2" }, tree.GetNodesBySourceOrder().Select(n => n.Token));
        }

        [Fact]
        public void ChangeTypeKeepsTokenFlagsAndChildren()
        {
            var node = Tree().Root.Children[0];

            // ChangeType returns a new node and leaves the original's type untouched. The children
            // list is the same instance, so editing one node's children changes the other's.
            var changed = node.ChangeType(FormulaNodeType.ExternalFunction, typeof(double));

            Assert.Equal(FormulaNodeType.ExternalFunction, changed.NodeType);
            Assert.Equal(typeof(double), changed.ValueType);
            Assert.Equal("COUNT (aggr func)", changed.ToString());
            Assert.Same(node.Children, changed.Children);
            Assert.Equal(FormulaNodeType.Function, node.NodeType);
        }

        [Fact]
        public void DiagnosticTreePrintsResultsRoundedWithOrWithoutTicks()
        {
            var tree = new DiagnosticFormulaTree
            {
                Root = new DiagnosticFormulaNode
                {
                    Token = "+", Result = 3.14159, ElapsedTicks = 12,
                    Children = new List<DiagnosticFormulaNode>
                    {
                        new DiagnosticFormulaNode { Token = "CONCAT", Result = "ab", ElapsedTicks = 5 },
                        new DiagnosticFormulaNode { Token = "LIST", Result = new object[] { 1.23456m, "x", null }, ElapsedTicks = 7 },
                    }
                }
            };

            // Results round to three places (3.14159→3.142, 1.23456m→1.235); arrays print in
            // brackets with null as empty text.
            Assert.Equal(
                "(+): 3.142\r\n" +
                "   CONCAT: ab\r\n" +
                "   LIST: [1.235, x, ]",
                tree.ToString(true));
            // The parameterless ToString appends each node's ticks in parentheses; ToString(true)
            // leaves them out.
            Assert.Equal(
                "(+): 3.142 (12)\r\n" +
                "   CONCAT: ab (5)\r\n" +
                "   LIST: [1.235, x, ] (7)",
                tree.ToString());
        }
    }
}
