// Stand-in for the expression nodes of the "DDW" C# parser that the translation tool walks
// (names, literals, operators, calls, object and array creation, lambdas, LINQ queries). Own code:
// the shapes are those the tool reads, filled from Roslyn's syntax tree.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using DDW.Collections;

namespace DDW
{
    /// <summary>A simple name, "this", or a generic method name such as Cast&lt;int&gt;.</summary>
    public class IdentifierExpression : PrimaryExpression
    {
        public IdentifierExpression(string identifier) : this(identifier, new Token())
        {
        }

        public IdentifierExpression(string identifier, Token relatedToken) : base(relatedToken)
        {
            Identifier = identifier;
        }

        public string Identifier;
        public GenericNode Generic;

        public bool IsGeneric
        {
            get { return Generic != null; }
        }

        public override void ToSource(StringBuilder sb)
        {
            sb.Append(Identifier);
            if (Generic != null)
            {
                Generic.ToSource(sb);
            }
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitIdentifierExpression(this, data);
        }
    }

    /// <summary>A dotted name as one node, e.g. a namespace, a declared member's name or the
    /// name part of a type.</summary>
    public class QualifiedIdentifierExpression : PrimaryExpression
    {
        public QualifiedIdentifierExpression(Token relatedToken) : base(relatedToken)
        {
        }

        /// <summary>The parts, left to right.</summary>
        public ExpressionList Expressions = new ExpressionList();

        /// <summary>The generic arguments of the last part, if any.</summary>
        public GenericNode Generic;

        public bool IsGeneric
        {
            get { return Generic != null; }
        }

        /// <summary>The whole name as written, with generic arguments, e.g. "List&lt;Row&gt;".</summary>
        public string QualifiedIdentifier
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                ToSource(sb);
                return sb.ToString();
            }
        }

        /// <summary>The name with the generic arguments taken out, e.g. "List&lt;&gt;" for
        /// List&lt;int&gt; and "Dictionary&lt;&gt;" for Dictionary&lt;string, int&gt;.</summary>
        public string GenericIndependentIdentifier
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                writeParts(sb);
                if (Generic != null)
                {
                    sb.Append("<>");
                }
                return sb.ToString();
            }
        }

        private void writeParts(StringBuilder sb)
        {
            for (int i = 0; i < Expressions.Count; i++)
            {
                if (i > 0 && !(Expressions[i - 1] is IdentifierExpression && ((IdentifierExpression)Expressions[i - 1]).Identifier.EndsWith("::")))
                {
                    sb.Append(".");
                }
                Expressions[i].ToSource(sb);
            }
        }

        public override void ToSource(StringBuilder sb)
        {
            writeParts(sb);
            if (Generic != null)
            {
                Generic.ToSource(sb);
            }
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitQualifiedIdentifierExpression(this, data);
        }
    }

    /// <summary>The generic arguments or parameters of a name: "&lt;A, B&gt;".</summary>
    public class GenericNode
    {
        public NodeCollection<TypeParameterNode> TypeParameters = new NodeCollection<TypeParameterNode>();
        public List<Constraint> Constraints = new List<Constraint>();

        public void ToSource(StringBuilder sb)
        {
            sb.Append("<");
            for (int i = 0; i < TypeParameters.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(",");
                }
                TypeParameters[i].ToSource(sb);
            }
            sb.Append(">");
        }
    }

    /// <summary>A "where T : ..." clause of a generic declaration.</summary>
    public class Constraint
    {
        public TypeParameterNode TypeParameter;
        public List<ConstraintExpressionNode> ConstraintExpressions = new List<ConstraintExpressionNode>();
    }

    /// <summary>One constraint: a type (TypeNode) or a keyword such as class or new().</summary>
    public class ConstraintExpressionNode
    {
        public ExpressionNode Expression;
    }

    /// <summary>One generic argument or generic parameter.</summary>
    public class TypeParameterNode : BaseNode
    {
        public TypeParameterNode(TypeNode type, Token relatedToken) : base(relatedToken)
        {
            Type = type;
        }

        public TypeNode Type;

        public override void ToSource(StringBuilder sb)
        {
            Type.ToSource(sb);
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitTypeParameter(this, data);
        }
    }

    /// <summary>A type as written: name, generic arguments, "?" and array ranks.</summary>
    public class TypeNode : PrimaryExpression, IType
    {
        public TypeNode(QualifiedIdentifierExpression identifier, Token relatedToken) : base(relatedToken)
        {
            Identifier = identifier;
        }

        public QualifiedIdentifierExpression Identifier;
        /// <summary>The rank of each array dimension list, e.g. "int[,][]" gives 2 and 1.</summary>
        public List<int> RankSpecifiers = new List<int>();
        public bool IsNullable;

        public GenericNode Generic
        {
            get { return Identifier == null ? null : Identifier.Generic; }
        }

        public bool IsGeneric
        {
            get { return Generic != null; }
        }

        /// <summary>The name without generic arguments, "?" or ranks, e.g. "Func" of "Func&lt;int&gt;".</summary>
        public string GenericIdentifier
        {
            get
            {
                if (Identifier == null)
                {
                    return string.Empty;
                }
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < Identifier.Expressions.Count; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(".");
                    }
                    Identifier.Expressions[i].ToSource(sb);
                }
                if (IsGeneric)
                {
                    Generic.ToSource(sb);
                }
                return sb.ToString();
            }
        }

        public override void ToSource(StringBuilder sb)
        {
            if (Identifier != null)
            {
                Identifier.ToSource(sb);
            }
            if (IsNullable)
            {
                sb.Append("?");
            }
            foreach (int rank in RankSpecifiers)
            {
                sb.Append("[");
                sb.Append(new string(',', rank - 1 < 0 ? 0 : rank - 1));
                sb.Append("]");
            }
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitTypeReference(this, data);
        }
    }

    /// <summary>A built-in type keyword such as int, string or object.</summary>
    public class PredefinedTypeNode : TypeNode
    {
        public PredefinedTypeNode(QualifiedIdentifierExpression identifier, Token relatedToken) : base(identifier, relatedToken)
        {
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitPredefinedTypeReference(this, data);
        }
    }

    /// <summary>"a.b": Left is the object, Right the member name.</summary>
    public class MemberAccessExpression : PrimaryExpression
    {
        public MemberAccessExpression(ExpressionNode left, ExpressionNode right, TokenID qualifierKind) : base(left.RelatedToken)
        {
            Left = left;
            Right = right;
            QualifierKind = qualifierKind;
        }

        public ExpressionNode Left;
        public ExpressionNode Right;
        /// <summary>Dot, or MinusGreater for "-&gt;".</summary>
        public TokenID QualifierKind;

        public override void ToSource(StringBuilder sb)
        {
            Left.ToSource(sb);
            sb.Append(QualifierKind == TokenID.MinusGreater ? "->" : QualifierKind == TokenID.ColonColon ? "::" : ".");
            Right.ToSource(sb);
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitMemberAccessExpression(this, data);
        }
    }

    /// <summary>"base.Member" or "base[...]".</summary>
    public class BaseAccessExpression : PrimaryExpression
    {
        public BaseAccessExpression(ExpressionNode expression, Token relatedToken) : base(relatedToken)
        {
            Expression = expression;
        }

        public ExpressionNode Expression;

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("base");
            if (!(Expression is ElementAccessExpression))
            {
                sb.Append(".");
            }
            Expression.ToSource(sb);
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitBaseReferenceExpression(this, data);
        }
    }

    /// <summary>One argument of a call; IsRef/IsOut tell its passing mode.</summary>
    public class ArgumentNode : BaseNode
    {
        public ArgumentNode()
        {
        }

        public ArgumentNode(Token relatedToken) : base(relatedToken)
        {
        }

        public ExpressionNode Expression;
        public bool IsRef;
        public bool IsOut;

        public override void ToSource(StringBuilder sb)
        {
            if (IsRef)
            {
                sb.Append("ref ");
            }
            if (IsOut)
            {
                sb.Append("out ");
            }
            Expression.ToSource(sb);
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitArgument(this, data);
        }
    }

    public class InvocationExpression : PrimaryExpression
    {
        public InvocationExpression(ExpressionNode leftSide, NodeCollection<ArgumentNode> argumentList) : base(leftSide.RelatedToken)
        {
            LeftSide = leftSide;
            ArgumentList = argumentList;
        }

        public ExpressionNode LeftSide;
        public NodeCollection<ArgumentNode> ArgumentList;

        public override void ToSource(StringBuilder sb)
        {
            LeftSide.ToSource(sb);
            sb.Append("(");
            ArgumentList.ToSource(sb);
            sb.Append(")");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitInvocationExpression(this, data);
        }
    }

    /// <summary>"a[i]": LeftSide is the indexed object, Expressions the indexes.</summary>
    public class ElementAccessExpression : PrimaryExpression
    {
        public ElementAccessExpression(ExpressionNode leftSide, ExpressionList expressions) : base(leftSide == null ? new Token() : leftSide.RelatedToken)
        {
            LeftSide = leftSide;
            Expressions = expressions;
        }

        public ExpressionNode LeftSide;
        public ExpressionList Expressions;

        public override void ToSource(StringBuilder sb)
        {
            if (LeftSide != null)
            {
                LeftSide.ToSource(sb);
            }
            sb.Append("[");
            Expressions.ToSource(sb);
            sb.Append("]");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitElementAccessExpression(this, data);
        }
    }

    public class ParenthesizedExpression : PrimaryExpression
    {
        public ParenthesizedExpression(ExpressionNode expression, Token relatedToken) : base(relatedToken)
        {
            Expression = expression;
        }

        public ExpressionNode Expression;

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("(");
            Expression.ToSource(sb);
            sb.Append(")");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitParenthesizedExpression(this, data);
        }
    }

    /// <summary>"new T(args) { initializer }".</summary>
    public class ObjectCreationExpression : PrimaryExpression
    {
        public ObjectCreationExpression(TypeNode type, NodeCollection<ArgumentNode> argumentList, Token relatedToken) : base(relatedToken)
        {
            Type = type;
            ArgumentList = argumentList;
        }

        public TypeNode Type;
        public NodeCollection<ArgumentNode> ArgumentList;
        /// <summary>The object or collection initializer, or null. Its expressions are
        /// AssignmentExpressions for members, plain expressions for list items and
        /// ArrayInitializerExpressions for dictionary entries.</summary>
        public ArrayInitializerExpression Initializer;

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("new ");
            if (Type != null)
            {
                Type.ToSource(sb);
            }
            sb.Append("(");
            ArgumentList.ToSource(sb);
            sb.Append(")");
            if (Initializer != null)
            {
                sb.Append(" ");
                Initializer.ToSource(sb);
            }
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitObjectCreateExpression(this, data);
        }
    }

    /// <summary>"new T[n] { ... }" or "new[] { ... }".</summary>
    public class ArrayCreationExpression : PrimaryExpression
    {
        public ArrayCreationExpression(Token relatedToken) : base(relatedToken)
        {
        }

        /// <summary>The element type (null for "new[]").</summary>
        public TypeNode Type;
        /// <summary>The sizes given in the first brackets.</summary>
        public ExpressionList RankSpecifier = new ExpressionList();
        /// <summary>The ranks of further brackets, as in TypeNode.</summary>
        public List<int> AdditionalRankSpecifiers = new List<int>();
        public ArrayInitializerExpression Initializer;

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("new ");
            if (Type != null)
            {
                Type.ToSource(sb);
            }
            sb.Append("[");
            RankSpecifier.ToSource(sb);
            sb.Append("]");
            foreach (int rank in AdditionalRankSpecifiers)
            {
                sb.Append("[");
                sb.Append(new string(',', rank - 1 < 0 ? 0 : rank - 1));
                sb.Append("]");
            }
            if (Initializer != null)
            {
                Initializer.ToSource(sb);
            }
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitArrayCreateExpression(this, data);
        }
    }

    /// <summary>"{ a, b }": array, collection and object initializers.</summary>
    public class ArrayInitializerExpression : ExpressionNode
    {
        public ArrayInitializerExpression(Token relatedToken) : base(relatedToken)
        {
        }

        public ExpressionList Expressions = new ExpressionList();

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("{");
            Expressions.ToSource(sb);
            sb.Append("}");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitArrayInitializerExpression(this, data);
        }
    }

    /// <summary>"x = y" and the compound assignments; Operator tells which.</summary>
    public class AssignmentExpression : ExpressionNode
    {
        public AssignmentExpression(TokenID op, PrimaryExpression variable, ExpressionNode rightSide) : base(variable.RelatedToken)
        {
            Operator = op;
            Variable = variable;
            RightSide = rightSide;
        }

        public TokenID Operator;
        public PrimaryExpression Variable;
        public ExpressionNode RightSide;

        private static readonly string[] appendTypes =
        {
            "System.String", "System.Char", "System.Byte", "System.SByte", "System.Int16", "System.UInt16",
            "System.Int32", "System.UInt32", "System.Int64", "System.UInt64", "System.Single", "System.Double",
            "System.Decimal"
        };

        /// <summary>
        /// True for a "+=" that adds to a string or number, false for one that subscribes a
        /// handler to an event. The target's resolved type decides; when it is unknown, the right
        /// side's type does.
        /// </summary>
        public static bool isAppendExpression(AssignmentExpression assignment)
        {
            if (assignment.Operator != TokenID.PlusAssign)
            {
                return false;
            }
            string typeName = assignment.Variable.TypeInfo != null ? assignment.Variable.TypeInfo.TypeName : null;
            if (string.IsNullOrEmpty(typeName) && assignment.RightSide.TypeInfo != null)
            {
                typeName = assignment.RightSide.TypeInfo.TypeName;
            }
            return typeName != null && System.Array.IndexOf(appendTypes, typeName) >= 0;
        }

        public override void ToSource(StringBuilder sb)
        {
            Variable.ToSource(sb);
            sb.Append(" ");
            sb.Append(SyntaxText.Of(Operator));
            sb.Append(" ");
            RightSide.ToSource(sb);
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitAssignmentExpression(this, data);
        }
    }

    /// <summary>A binary operator, also "is" and "as" (Right is then the type).</summary>
    public class BinaryExpression : ExpressionNode
    {
        /// <summary>The source text of each binary operator.</summary>
        public static readonly Dictionary<TokenID, string> stringMap = new Dictionary<TokenID, string>();

        static BinaryExpression()
        {
            TokenID[] ops =
            {
                TokenID.Plus, TokenID.Minus, TokenID.Times, TokenID.Divide, TokenID.Modulo, TokenID.Ampersand,
                TokenID.Pipe, TokenID.Hat, TokenID.ShiftLeft, TokenID.ShiftRight, TokenID.DoubleAmpersand,
                TokenID.DoublePipe, TokenID.Equal, TokenID.NotEqual, TokenID.LessThan, TokenID.GreaterThan,
                TokenID.LessOrEqual, TokenID.GreaterOrEqual, TokenID.QuestionQuestion, TokenID.Is, TokenID.As,
                TokenID.Dot, TokenID.MinusGreater
            };
            foreach (TokenID op in ops)
            {
                stringMap[op] = SyntaxText.Of(op);
            }
        }

        public BinaryExpression(TokenID op, ExpressionNode left, ExpressionNode right) : base(left.RelatedToken)
        {
            Op = op;
            Left = left;
            Right = right;
        }

        public TokenID Op;
        public ExpressionNode Left;
        public ExpressionNode Right;

        public override void ToSource(StringBuilder sb)
        {
            Left.ToSource(sb);
            sb.Append(" ");
            sb.Append(SyntaxText.Of(Op));
            sb.Append(" ");
            Right.ToSource(sb);
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitBinaryOperatorExpression(this, data);
        }
    }

    /// <summary>"test ? left : right".</summary>
    public class ConditionalExpression : ExpressionNode
    {
        public ConditionalExpression(ExpressionNode test, ExpressionNode left, ExpressionNode right) : base(test.RelatedToken)
        {
            Test = test;
            Left = left;
            Right = right;
        }

        public ExpressionNode Test;
        public ExpressionNode Left;
        public ExpressionNode Right;

        public override void ToSource(StringBuilder sb)
        {
            Test.ToSource(sb);
            sb.Append(" ? ");
            Left.ToSource(sb);
            sb.Append(" : ");
            Right.ToSource(sb);
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitConditionalExpression(this, data);
        }
    }

    /// <summary>A prefix operator: !, -, +, ~, ++, --.</summary>
    public class UnaryExpression : ExpressionNode
    {
        public UnaryExpression(TokenID op, ExpressionNode child, Token relatedToken) : base(relatedToken)
        {
            Op = op;
            Child = child;
        }

        public TokenID Op;
        public ExpressionNode Child;

        public override void ToSource(StringBuilder sb)
        {
            sb.Append(SyntaxText.Of(Op));
            Child.ToSource(sb);
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitUnaryExpression(this, data);
        }
    }

    /// <summary>"(Type)child".</summary>
    public class UnaryCastExpression : UnaryExpression
    {
        public UnaryCastExpression(TypeNode type, ExpressionNode child, Token relatedToken) : base(TokenID.Invalid, child, relatedToken)
        {
            Type = type;
        }

        public ExpressionNode Type;

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("(");
            Type.ToSource(sb);
            sb.Append(")");
            Child.ToSource(sb);
        }
    }

    public class PostIncrementExpression : PrimaryExpression
    {
        public PostIncrementExpression(ExpressionNode expression) : base(expression.RelatedToken)
        {
            Expression = expression;
        }

        public ExpressionNode Expression;

        public override void ToSource(StringBuilder sb)
        {
            Expression.ToSource(sb);
            sb.Append("++");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitPostIncrementExpression(this, data);
        }
    }

    public class PostDecrementExpression : PrimaryExpression
    {
        public PostDecrementExpression(ExpressionNode expression) : base(expression.RelatedToken)
        {
            Expression = expression;
        }

        public ExpressionNode Expression;

        public override void ToSource(StringBuilder sb)
        {
            Expression.ToSource(sb);
            sb.Append("--");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitPostDecrementExpression(this, data);
        }
    }

    /// <summary>"typeof(T)"; Expression is the type.</summary>
    public class TypeOfExpression : PrimaryExpression
    {
        public TypeOfExpression(ExpressionNode expression, Token relatedToken) : base(relatedToken)
        {
            Expression = expression;
        }

        public ExpressionNode Expression;

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("typeof(");
            Expression.ToSource(sb);
            sb.Append(")");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitTypeOfExpression(this, data);
        }
    }

    /// <summary>"default(T)"; a bare "default" gets the type it stands for.</summary>
    public class DefaultConstantExpression : PrimaryExpression
    {
        public DefaultConstantExpression(TypeNode type, Token relatedToken) : base(relatedToken)
        {
            Type = type;
        }

        public TypeNode Type;

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("default");
            if (Type != null)
            {
                sb.Append("(");
                Type.ToSource(sb);
                sb.Append(")");
            }
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitDefaultValueExpression(this, data);
        }
    }

    /// <summary>"checked(...)"/"unchecked(...)" and other wrappers that only carry a value.</summary>
    public class ConstantExpression : PrimaryExpression
    {
        public ConstantExpression(ExpressionNode value, Token relatedToken) : base(relatedToken)
        {
            Value = value;
        }

        public ExpressionNode Value;

        public override void ToSource(StringBuilder sb)
        {
            Value.ToSource(sb);
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitConstantExpressions(this, data);
        }
    }

    /// <summary>"ref x" as an expression; VariableReference is x.</summary>
    public class RefNode : PrimaryExpression
    {
        public RefNode(ExpressionNode variableReference, Token relatedToken) : base(relatedToken)
        {
            VariableReference = variableReference;
        }

        public ExpressionNode VariableReference;

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("ref ");
            VariableReference.ToSource(sb);
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitRefNode(this, data);
        }
    }

    /// <summary>"out x" as an expression.</summary>
    public class OutNode : RefNode
    {
        public OutNode(ExpressionNode variableReference, Token relatedToken) : base(variableReference, relatedToken)
        {
        }

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("out ");
            VariableReference.ToSource(sb);
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitOutNode(this, data);
        }
    }

    /// <summary>"(a, b) => body": Params are the parameters, RightSide an ExpressionStatement
    /// for an expression body or a BlockStatement.</summary>
    public class LambdaExpression : PrimaryExpression
    {
        public LambdaExpression(Token relatedToken) : base(relatedToken)
        {
        }

        public NodeCollection<ParamDeclNode> Params = new NodeCollection<ParamDeclNode>();
        public StatementNode RightSide;

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("(");
            Params.ToSource(sb);
            sb.Append(") => ");
            if (RightSide is ExpressionStatement)
            {
                ((ExpressionStatement)RightSide).Expression.ToSource(sb);
            }
            else if (RightSide != null)
            {
                RightSide.ToSource(sb);
            }
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitLambdaExpression(this, data);
        }
    }

    /// <summary>"delegate (params) { ... }".</summary>
    public class AnonymousMethodNode : PrimaryExpression
    {
        public AnonymousMethodNode(Token relatedToken) : base(relatedToken)
        {
        }

        public NodeCollection<ParamDeclNode> Parameters = new NodeCollection<ParamDeclNode>();
        public BlockStatement StatementBlock = new BlockStatement();

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("delegate(");
            Parameters.ToSource(sb);
            sb.Append(")");
            StatementBlock.ToSource(sb);
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitAnonymousMethodExpression(this, data);
        }
    }

    /// <summary>"from Identifier in Collection".</summary>
    public class FromExpression : ExpressionNode
    {
        public FromExpression(Token relatedToken) : base(relatedToken)
        {
        }

        /// <summary>The range variable.</summary>
        public IdentifierExpression Identifier;
        /// <summary>The range variable's type when written ("from Row r in ..."), else null.</summary>
        public TypeNode Type;
        public ExpressionNode Collection;

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("from ");
            if (Type != null)
            {
                Type.ToSource(sb);
                sb.Append(" ");
            }
            Identifier.ToSource(sb);
            sb.Append(" in ");
            Collection.ToSource(sb);
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitFromExpression(this, data);
        }
    }

    /// <summary>A "from ... where ... orderby ... select ..." query. Initializer is the selected
    /// expression (for "group x by k", x); several where clauses are joined with &amp;&amp;.</summary>
    public class LinqQueryExpression : PrimaryExpression
    {
        public LinqQueryExpression(Token relatedToken) : base(relatedToken)
        {
        }

        public NodeCollection<FromExpression> FromExpressions = new NodeCollection<FromExpression>();
        public ExpressionNode Initializer;
        public ExpressionNode Where;
        public NodeCollection<OrderingNode> OrderBy = new NodeCollection<OrderingNode>();
        /// <summary>The key of "group Initializer by By", or null for a select.</summary>
        public ExpressionNode By;

        public override void ToSource(StringBuilder sb)
        {
            FromExpressions.ToSource(sb, " ");
            if (Where != null)
            {
                sb.Append(" where ");
                Where.ToSource(sb);
            }
            if (OrderBy.Count > 0)
            {
                sb.Append(" orderby ");
                OrderBy.ToSource(sb);
            }
            if (By == null)
            {
                sb.Append(" select ");
                Initializer.ToSource(sb);
            }
            else
            {
                sb.Append(" group ");
                Initializer.ToSource(sb);
                sb.Append(" by ");
                By.ToSource(sb);
            }
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitLinqQueryExpression(this, data);
        }
    }

    /// <summary>One "orderby" key.</summary>
    public class OrderingNode : ExpressionNode
    {
        public OrderingNode(ExpressionNode expression, bool descending) : base(expression.RelatedToken)
        {
            Expression = expression;
            Descending = descending;
        }

        public ExpressionNode Expression;
        public bool Descending;

        public override void ToSource(StringBuilder sb)
        {
            Expression.ToSource(sb);
            if (Descending)
            {
                sb.Append(" descending");
            }
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitOrdering(this, data);
        }
    }

    /// <summary>"Type a = x, b" inside a for header or a using statement.</summary>
    public class LocalDeclaration : ExpressionNode
    {
        public LocalDeclaration(Token relatedToken) : base(relatedToken)
        {
        }

        public TypeNode Type;
        public NodeCollection<Declarator> Declarators = new NodeCollection<Declarator>();

        public override void ToSource(StringBuilder sb)
        {
            Type.ToSource(sb);
            sb.Append(" ");
            Declarators.ToSource(sb);
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitLocalDeclaration(this, data);
        }
    }

    /// <summary>"name = initializer" of a local declaration.</summary>
    public class Declarator : BaseNode
    {
        public Declarator(IdentifierExpression identifier, ExpressionNode initializer, Token relatedToken) : base(relatedToken)
        {
            Identifier = identifier;
            Initializer = initializer;
        }

        public IdentifierExpression Identifier;
        public ExpressionNode Initializer;

        public override void ToSource(StringBuilder sb)
        {
            Identifier.ToSource(sb);
            if (Initializer != null)
            {
                sb.Append(" = ");
                Initializer.ToSource(sb);
            }
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitDeclarator(this, data);
        }
    }

    /// <summary>Source text of operator tokens.</summary>
    internal static class SyntaxText
    {
        public static string Of(TokenID id)
        {
            switch (id)
            {
                case TokenID.Dot: return ".";
                case TokenID.MinusGreater: return "->";
                case TokenID.Plus: return "+";
                case TokenID.Minus: return "-";
                case TokenID.Times: return "*";
                case TokenID.Divide: return "/";
                case TokenID.Modulo: return "%";
                case TokenID.Not: return "!";
                case TokenID.Tilde: return "~";
                case TokenID.PlusPlus: return "++";
                case TokenID.MinusMinus: return "--";
                case TokenID.Ampersand: return "&";
                case TokenID.Pipe: return "|";
                case TokenID.Hat: return "^";
                case TokenID.ShiftLeft: return "<<";
                case TokenID.ShiftRight: return ">>";
                case TokenID.DoubleAmpersand: return "&&";
                case TokenID.DoublePipe: return "||";
                case TokenID.Equal: return "==";
                case TokenID.DoubleEqual: return "==";
                case TokenID.NotEqual: return "!=";
                case TokenID.LessThan: return "<";
                case TokenID.GreaterThan: return ">";
                case TokenID.LessOrEqual: return "<=";
                case TokenID.GreaterOrEqual: return ">=";
                case TokenID.QuestionQuestion: return "??";
                case TokenID.Is: return "is";
                case TokenID.As: return "as";
                case TokenID.In: return "in";
                case TokenID.Assign: return "=";
                case TokenID.ColonAssign: return "??=";
                case TokenID.PlusAssign: return "+=";
                case TokenID.MinusAssign: return "-=";
                case TokenID.StarAssign: return "*=";
                case TokenID.DivAssign: return "/=";
                case TokenID.ModAssign: return "%=";
                case TokenID.AndAssign: return "&=";
                case TokenID.OrAssign: return "|=";
                case TokenID.XOrAssign: return "^=";
                case TokenID.ShiftLeftAssign: return "<<=";
                case TokenID.SignedShiftRight: return ">>=";
                default: return string.Empty;
            }
        }

        public static string Escape(string value, char quote)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\0': sb.Append("\\0"); break;
                    default:
                        if (c == quote)
                        {
                            sb.Append('\\');
                        }
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        public static string Number(object value)
        {
            return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
