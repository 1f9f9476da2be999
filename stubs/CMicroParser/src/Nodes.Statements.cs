// Stand-in for the statement nodes of the "DDW" C# parser that the translation tool walks
// (blocks, declarations, if/for/foreach/while/do/switch, try/catch/finally, jumps, using, lock,
// yield). Own code.
using System.Text;
using DDW.Collections;

namespace DDW
{
    /// <summary>A statement list. Bodies of if/for/while/... are always blocks; HasBraces is false
    /// when the source had a single statement without braces.</summary>
    public class BlockStatement : StatementNode
    {
        public NodeCollection<StatementNode> Statements = new NodeCollection<StatementNode>();
        public bool HasBraces;

        public override void ToSource(StringBuilder sb)
        {
            if (HasBraces)
            {
                sb.Append("{ ");
            }
            Statements.ToSource(sb, " ");
            if (HasBraces)
            {
                sb.Append(" }");
            }
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitBlockStatement(this, data);
        }
    }

    public class ExpressionStatement : StatementNode
    {
        public ExpressionStatement(ExpressionNode expression)
        {
            Expression = expression;
            if (expression != null)
            {
                RelatedToken = expression.RelatedToken;
            }
        }

        public ExpressionNode Expression;

        public override void ToSource(StringBuilder sb)
        {
            Expression.ToSource(sb);
            sb.Append(";");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitExpressionStatement(this, data);
        }
    }

    /// <summary>"Type a = x, b;" as a statement.</summary>
    public class LocalDeclarationStatement : StatementNode
    {
        public LocalDeclarationStatement()
        {
        }

        /// <summary>The statement form of a declaration met inside an expression (a for header
        /// or a using statement). It shares the declaration's parts and its type information, so
        /// what is resolved through one is seen through the other.</summary>
        public LocalDeclarationStatement(LocalDeclaration declaration)
        {
            RelatedToken = declaration.RelatedToken;
            Type = declaration.Type;
            Declarators = declaration.Declarators;
            this.declaration = declaration;
        }

        private readonly LocalDeclaration declaration;

        public override Ice.Norvetra.TranslationTool.TypeInformation TypeInfo
        {
            get { return declaration != null ? declaration.TypeInfo : base.TypeInfo; }
            set
            {
                if (declaration != null)
                {
                    declaration.TypeInfo = value;
                }
                else
                {
                    base.TypeInfo = value;
                }
            }
        }

        public TypeNode Type;
        public NodeCollection<Declarator> Declarators = new NodeCollection<Declarator>();

        public override void ToSource(StringBuilder sb)
        {
            Type.ToSource(sb);
            sb.Append(" ");
            Declarators.ToSource(sb);
            sb.Append(";");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitLocalDeclarationStatement(this, data);
        }
    }

    public class IfStatement : StatementNode
    {
        public ExpressionNode Test;
        public BlockStatement Statements = new BlockStatement();
        /// <summary>The else branch; empty when there is none. "else if" is a block holding the
        /// inner if.</summary>
        public BlockStatement ElseStatements = new BlockStatement();

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("if (");
            Test.ToSource(sb);
            sb.Append(") ");
            Statements.ToSource(sb);
            if (ElseStatements.Statements.Count > 0)
            {
                sb.Append(" else ");
                ElseStatements.ToSource(sb);
            }
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitIfStatement(this, data);
        }
    }

    /// <summary>"for (Init; Test; Inc) Statements". Init holds a LocalDeclaration or expressions.</summary>
    public class ForStatement : StatementNode
    {
        public NodeCollection<ExpressionNode> Init = new NodeCollection<ExpressionNode>();
        public ExpressionNode Test;
        public NodeCollection<ExpressionNode> Inc = new NodeCollection<ExpressionNode>();
        public BlockStatement Statements = new BlockStatement();

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("for (");
            Init.ToSource(sb);
            sb.Append("; ");
            if (Test != null)
            {
                Test.ToSource(sb);
            }
            sb.Append("; ");
            Inc.ToSource(sb);
            sb.Append(") ");
            Statements.ToSource(sb);
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitForStatement(this, data);
        }
    }

    /// <summary>"foreach (Type Name in Collection) Statements"; Iterator holds type and name.</summary>
    public class ForEachStatement : StatementNode
    {
        public ParamDeclNode Iterator;
        public ExpressionNode Collection;
        public BlockStatement Statements = new BlockStatement();

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("foreach (");
            Iterator.ToSource(sb);
            sb.Append(" in ");
            Collection.ToSource(sb);
            sb.Append(") ");
            Statements.ToSource(sb);
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitForeachStatement(this, data);
        }
    }

    public class WhileStatement : StatementNode
    {
        public ExpressionNode Test;
        public BlockStatement Statements = new BlockStatement();

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("while (");
            Test.ToSource(sb);
            sb.Append(") ");
            Statements.ToSource(sb);
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitWhileStatement(this, data);
        }
    }

    public class DoStatement : StatementNode
    {
        public ExpressionNode Test;
        public BlockStatement Statements = new BlockStatement();

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("do ");
            Statements.ToSource(sb);
            sb.Append(" while (");
            Test.ToSource(sb);
            sb.Append(");");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitDoLoopStatement(this, data);
        }
    }

    public class SwitchStatement : StatementNode
    {
        public ExpressionNode Test;
        public NodeCollection<CaseNode> Cases = new NodeCollection<CaseNode>();

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("switch (");
            Test.ToSource(sb);
            sb.Append(") { ");
            Cases.ToSource(sb, " ");
            sb.Append(" }");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitSwitchStatement(this, data);
        }
    }

    /// <summary>One switch section: its case values (Ranges), whether it has "default:", and
    /// its statements.</summary>
    public class CaseNode : StatementNode
    {
        public NodeCollection<ExpressionNode> Ranges = new NodeCollection<ExpressionNode>();
        public bool IsDefaultCase;
        public NodeCollection<StatementNode> Statements = new NodeCollection<StatementNode>();

        public override void ToSource(StringBuilder sb)
        {
            foreach (ExpressionNode range in Ranges)
            {
                sb.Append("case ");
                range.ToSource(sb);
                sb.Append(": ");
            }
            if (IsDefaultCase)
            {
                sb.Append("default: ");
            }
            Statements.ToSource(sb, " ");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitCaseLabel(this, data);
        }
    }

    public class ReturnStatement : StatementNode
    {
        public ExpressionNode ReturnValue;

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("return");
            if (ReturnValue != null)
            {
                sb.Append(" ");
                ReturnValue.ToSource(sb);
            }
            sb.Append(";");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitReturnStatement(this, data);
        }
    }

    public class BreakStatement : StatementNode
    {
        public override void ToSource(StringBuilder sb)
        {
            sb.Append("break;");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitBreakStatement(this, data);
        }
    }

    public class ContinueStatement : StatementNode
    {
        public override void ToSource(StringBuilder sb)
        {
            sb.Append("continue;");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitContinueStatement(this, data);
        }
    }

    /// <summary>"goto label;", "goto case x;" or "goto default;".</summary>
    public class GotoStatement : StatementNode
    {
        public ExpressionNode Target;
        public bool IsCase;
        public bool IsDefaultCase;

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("goto ");
            if (IsCase)
            {
                sb.Append("case ");
            }
            if (IsDefaultCase)
            {
                sb.Append("default");
            }
            else if (Target != null)
            {
                Target.ToSource(sb);
            }
            sb.Append(";");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitGotoStatement(this, data);
        }
    }

    public class LabeledStatement : StatementNode
    {
        public IdentifierExpression Name;
        public StatementNode Statement;

        public override void ToSource(StringBuilder sb)
        {
            Name.ToSource(sb);
            sb.Append(": ");
            if (Statement != null)
            {
                Statement.ToSource(sb);
            }
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitLabelStatement(this, data);
        }
    }

    public class ThrowNode : StatementNode
    {
        /// <summary>The thrown value; null for a rethrow.</summary>
        public ExpressionNode ThrowExpression;

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("throw");
            if (ThrowExpression != null)
            {
                sb.Append(" ");
                ThrowExpression.ToSource(sb);
            }
            sb.Append(";");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitThrowStatement(this, data);
        }
    }

    public class TryStatement : StatementNode
    {
        public BlockStatement TryBlock = new BlockStatement();
        public NodeCollection<CatchNode> CatchBlocks = new NodeCollection<CatchNode>();
        /// <summary>The finally clause, or null.</summary>
        public FinallyNode FinallyBlock;

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("try ");
            TryBlock.ToSource(sb);
            foreach (CatchNode c in CatchBlocks)
            {
                sb.Append(" ");
                c.ToSource(sb);
            }
            if (FinallyBlock != null)
            {
                sb.Append(" ");
                FinallyBlock.ToSource(sb);
            }
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitTryStatement(this, data);
        }
    }

    /// <summary>"catch (ClassType Identifier) { CatchBlock }"; both may be null.</summary>
    public class CatchNode : StatementNode
    {
        public TypeNode ClassType;
        public IdentifierExpression Identifier;
        public BlockStatement CatchBlock = new BlockStatement();

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("catch");
            if (ClassType != null)
            {
                sb.Append(" (");
                ClassType.ToSource(sb);
                if (Identifier != null)
                {
                    sb.Append(" ");
                    Identifier.ToSource(sb);
                }
                sb.Append(")");
            }
            sb.Append(" ");
            CatchBlock.ToSource(sb);
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitCatchClause(this, data);
        }
    }

    public class FinallyNode : StatementNode
    {
        public BlockStatement FinallyBlock = new BlockStatement();

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("finally ");
            FinallyBlock.ToSource(sb);
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitFinallyStatement(this, data);
        }
    }

    /// <summary>"using (Resource) Statements"; Resource is a LocalDeclaration or an expression.</summary>
    public class UsingStatement : StatementNode
    {
        public ExpressionNode Resource;
        public BlockStatement Statements = new BlockStatement();

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("using (");
            Resource.ToSource(sb);
            sb.Append(") ");
            Statements.ToSource(sb);
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitUsingStatement(this, data);
        }
    }

    public class LockStatement : StatementNode
    {
        public ExpressionNode Target;
        public BlockStatement Statements = new BlockStatement();

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("lock (");
            Target.ToSource(sb);
            sb.Append(") ");
            Statements.ToSource(sb);
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitLockStatement(this, data);
        }
    }

    /// <summary>"yield return x;" or "yield break;".</summary>
    public class YieldStatement : StatementNode
    {
        public bool IsReturn;
        public bool IsBreak;
        public ExpressionNode ReturnValue;

        public override void ToSource(StringBuilder sb)
        {
            sb.Append(IsBreak ? "yield break" : "yield return ");
            if (ReturnValue != null)
            {
                ReturnValue.ToSource(sb);
            }
            sb.Append(";");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitYieldStatement(this, data);
        }
    }
}
