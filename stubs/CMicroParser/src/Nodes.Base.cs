// Stand-in for the base node types of the "DDW" C# parser that the translation tool walks
// (BaseNode, ExpressionNode, PrimaryExpression, StatementNode, IType). Own code.
using System.Text;
using Ice.Norvetra.TranslationTool;

namespace DDW
{
    /// <summary>A node that can write itself back as C# source.</summary>
    public interface IType
    {
        void ToSource(StringBuilder sb);
    }

    public abstract class BaseNode : IVisitableNode
    {
        private TypeInformation typeInfo = new TypeInformation();

        protected BaseNode()
        {
        }

        protected BaseNode(Token relatedToken)
        {
            RelatedToken = relatedToken;
        }

        /// <summary>The first token of the node, for the line and column of messages.</summary>
        public Token RelatedToken;

        /// <summary>Filled in by the tool's type resolution; starts empty.</summary>
        public virtual TypeInformation TypeInfo
        {
            get { return typeInfo; }
            set { typeInfo = value; }
        }

        public abstract void ToSource(StringBuilder sb);

        public abstract object AcceptVisitor(AbstractVisitor visitor, object data);

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            ToSource(sb);
            return sb.ToString();
        }
    }

    public abstract class ExpressionNode : BaseNode
    {
        protected ExpressionNode()
        {
        }

        protected ExpressionNode(Token relatedToken) : base(relatedToken)
        {
        }
    }

    /// <summary>Names, literals, member access, calls and the other operands of operators.</summary>
    public abstract class PrimaryExpression : ExpressionNode
    {
        protected PrimaryExpression()
        {
        }

        protected PrimaryExpression(Token relatedToken) : base(relatedToken)
        {
        }
    }

    public abstract class StatementNode : BaseNode
    {
    }
}
