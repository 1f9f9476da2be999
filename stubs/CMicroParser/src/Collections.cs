// Stand-in for the node collections of the "DDW" C# parser that the translation tool calls
// (DDW.Collections: NodeCollection<T>, ExpressionList).
using System.Collections.Generic;
using System.Text;

namespace DDW.Collections
{
    /// <summary>A list of nodes that can be visited and written back as source as a whole.</summary>
    public class NodeCollection<T> : List<T>, IVisitableNode where T : BaseNode
    {
        public NodeCollection()
        {
        }

        public NodeCollection(IEnumerable<T> items) : base(items)
        {
        }

        /// <summary>Visits each node in order with the same data.</summary>
        public object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            foreach (T node in this.ToArray())
            {
                if (node != null)
                {
                    node.AcceptVisitor(visitor, data);
                }
            }
            return null;
        }

        /// <summary>Writes the nodes' source, separated by ", ".</summary>
        public void ToSource(StringBuilder sb)
        {
            ToSource(sb, ", ");
        }

        public void ToSource(StringBuilder sb, string separator)
        {
            for (int i = 0; i < Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(separator);
                }
                this[i].ToSource(sb);
            }
        }
    }

    /// <summary>The expressions of an argument, index or initializer list.</summary>
    public class ExpressionList : NodeCollection<ExpressionNode>
    {
        public ExpressionList()
        {
        }

        public ExpressionList(IEnumerable<ExpressionNode> items) : base(items)
        {
        }
    }
}
