// Stand-in for the visitor base of the "DDW" C# parser that the translation tool's visitors
// derive from (AbstractVisitor with one virtual Visit method per node kind). Own code.
using System.Collections.Generic;
using System.Text;

namespace DDW
{
    /// <summary>
    /// Walks a tree: each Visit method pushes its node on stackMap, visits the node's children
    /// in source order with the same data, pops the node and returns null. A derived visitor
    /// overrides the methods of the nodes it handles and calls the base method to go on into the
    /// children.
    /// </summary>
    public abstract class AbstractVisitor
    {
        /// <summary>The nodes whose children are being visited, innermost on top.</summary>
        protected Stack<BaseNode> stackMap = new Stack<BaseNode>();

        /// <summary>The node written back as C# source.</summary>
        protected string toSource(BaseNode node)
        {
            StringBuilder sb = new StringBuilder();
            if (node != null)
            {
                node.ToSource(sb);
            }
            return sb.ToString();
        }

        private object visitChildren(BaseNode node, object data, params IVisitableNode[] children)
        {
            stackMap.Push(node);
            try
            {
                foreach (IVisitableNode child in children)
                {
                    if (child != null)
                    {
                        child.AcceptVisitor(this, data);
                    }
                }
            }
            finally
            {
                stackMap.Pop();
            }
            return null;
        }

        public virtual object VisitCompilationUnit(CompilationUnitNode n, object data)
        {
            return visitChildren(n, data, n.Attributes, n.DefaultNamespace, n.Namespaces);
        }

        public virtual object VisitNamespaceDeclaration(NamespaceNode n, object data)
        {
            return visitChildren(n, data, n.UsingDirectives, n.Namespaces, n.Classes, n.Structs, n.Enums, n.Delegates);
        }

        public virtual object VisitUsingDirective(UsingDirectiveNode n, object data)
        {
            return visitChildren(n, data);
        }

        public virtual object VisitAttribute(AttributeNode n, object data)
        {
            return visitChildren(n, data, n.Arguments);
        }

        public virtual object VisitAttributeArgument(AttributeArgumentNode n, object data)
        {
            return visitChildren(n, data, n.Expression);
        }

        public virtual object VisitClassDeclaration(ClassNode n, object data)
        {
            return visitChildren(n, data, n.BaseClasses, n.Constants, n.Fields, n.Properties, n.Events, n.Constructors, n.Destructors, n.Methods, n.Indexers, n.Operators, n.FixedBuffers, n.Classes, n.Structs, n.Enums, n.Delegates);
        }

        public virtual object VisitEnumDeclaration(EnumNode n, object data)
        {
            return visitChildren(n, data, n.Value);
        }

        public virtual object VisitDelegateDeclaration(DelegateNode n, object data)
        {
            return visitChildren(n, data, n.Type, n.Params);
        }

        public virtual object VisitConstantNode(ConstantNode n, object data)
        {
            return visitChildren(n, data, n.Type, n.Value);
        }

        public virtual object VisitFieldDeclaration(FieldNode n, object data)
        {
            return visitChildren(n, data, n.Type, n.Value);
        }

        public virtual object VisitEventDeclaration(EventNode n, object data)
        {
            return visitChildren(n, data, n.Type, n.Value, n.AddBlock, n.RemoveBlock);
        }

        public virtual object VisitPropertyDeclaration(PropertyNode n, object data)
        {
            return visitChildren(n, data, n.Type, n.Getter, n.Setter);
        }

        public virtual object VisitAccessorNode(AccessorNode n, object data)
        {
            return visitChildren(n, data, n.StatementBlock);
        }

        public virtual object VisitMethodDeclaration(MethodNode n, object data)
        {
            return visitChildren(n, data, n.Type, n.Params, n.StatementBlock);
        }

        public virtual object VisitConstructorDeclaration(ConstructorNode n, object data)
        {
            return visitChildren(n, data, n.Params, n.ThisBaseArgs, n.StatementBlock);
        }

        public virtual object VisitDestructorDeclaration(DestructorNode n, object data)
        {
            return visitChildren(n, data, n.StatementBlock);
        }

        public virtual object VisitFixedBufferDeclaration(FixedBufferNode n, object data)
        {
            return visitChildren(n, data, n.Type, n.FixedBufferSize);
        }

        public virtual object VisitIndexerDeclaration(IndexerNode n, object data)
        {
            return visitChildren(n, data, n.Type, n.Params, n.Getter, n.Setter);
        }

        public virtual object VisitOperatorDeclaration(OperatorNode n, object data)
        {
            return visitChildren(n, data, n.Type, n.Params, n.StatementBlock);
        }

        public virtual object VisitParameterDeclarationExpression(ParamDeclNode n, object data)
        {
            return visitChildren(n, data, n.Type, n.DefaultValue);
        }

        public virtual object VisitTypeParameter(TypeParameterNode n, object data)
        {
            return visitChildren(n, data, n.Type);
        }

        public virtual object VisitBlockStatement(BlockStatement n, object data)
        {
            return visitChildren(n, data, n.Statements);
        }

        public virtual object VisitExpressionStatement(ExpressionStatement n, object data)
        {
            return visitChildren(n, data, n.Expression);
        }

        public virtual object VisitLocalDeclarationStatement(LocalDeclarationStatement n, object data)
        {
            return visitChildren(n, data, n.Type, n.Declarators);
        }

        public virtual object VisitLocalDeclaration(LocalDeclaration n, object data)
        {
            return visitChildren(n, data, n.Type, n.Declarators);
        }

        public virtual object VisitDeclarator(Declarator n, object data)
        {
            return visitChildren(n, data, n.Initializer);
        }

        public virtual object VisitIfStatement(IfStatement n, object data)
        {
            return visitChildren(n, data, n.Test, n.Statements, n.ElseStatements);
        }

        public virtual object VisitForStatement(ForStatement n, object data)
        {
            return visitChildren(n, data, n.Init, n.Test, n.Inc, n.Statements);
        }

        public virtual object VisitForeachStatement(ForEachStatement n, object data)
        {
            return visitChildren(n, data, n.Collection, n.Statements);
        }

        public virtual object VisitWhileStatement(WhileStatement n, object data)
        {
            return visitChildren(n, data, n.Test, n.Statements);
        }

        public virtual object VisitDoLoopStatement(DoStatement n, object data)
        {
            return visitChildren(n, data, n.Statements, n.Test);
        }

        public virtual object VisitSwitchStatement(SwitchStatement n, object data)
        {
            return visitChildren(n, data, n.Test, n.Cases);
        }

        public virtual object VisitCaseLabel(CaseNode n, object data)
        {
            return visitChildren(n, data, n.Ranges, n.Statements);
        }

        public virtual object VisitReturnStatement(ReturnStatement n, object data)
        {
            return visitChildren(n, data, n.ReturnValue);
        }

        public virtual object VisitBreakStatement(BreakStatement n, object data)
        {
            return visitChildren(n, data);
        }

        public virtual object VisitContinueStatement(ContinueStatement n, object data)
        {
            return visitChildren(n, data);
        }

        public virtual object VisitGotoStatement(GotoStatement n, object data)
        {
            return visitChildren(n, data);
        }

        public virtual object VisitLabelStatement(LabeledStatement n, object data)
        {
            return visitChildren(n, data, n.Statement);
        }

        public virtual object VisitThrowStatement(ThrowNode n, object data)
        {
            return visitChildren(n, data, n.ThrowExpression);
        }

        public virtual object VisitTryStatement(TryStatement n, object data)
        {
            return visitChildren(n, data, n.TryBlock, n.CatchBlocks, n.FinallyBlock);
        }

        public virtual object VisitCatchClause(CatchNode n, object data)
        {
            return visitChildren(n, data, n.ClassType, n.CatchBlock);
        }

        public virtual object VisitFinallyStatement(FinallyNode n, object data)
        {
            return visitChildren(n, data, n.FinallyBlock);
        }

        public virtual object VisitUsingStatement(UsingStatement n, object data)
        {
            return visitChildren(n, data, n.Resource, n.Statements);
        }

        public virtual object VisitLockStatement(LockStatement n, object data)
        {
            return visitChildren(n, data, n.Target, n.Statements);
        }

        public virtual object VisitYieldStatement(YieldStatement n, object data)
        {
            return visitChildren(n, data, n.ReturnValue);
        }

        public virtual object VisitIdentifierExpression(IdentifierExpression n, object data)
        {
            return visitChildren(n, data);
        }

        public virtual object VisitQualifiedIdentifierExpression(QualifiedIdentifierExpression n, object data)
        {
            return visitChildren(n, data, n.Expressions);
        }

        public virtual object VisitTypeReference(TypeNode n, object data)
        {
            return visitChildren(n, data, n.Identifier, n.IsGeneric ? n.Generic.TypeParameters : null);
        }

        public virtual object VisitPredefinedTypeReference(PredefinedTypeNode n, object data)
        {
            return visitChildren(n, data, n.Identifier);
        }

        public virtual object VisitMemberAccessExpression(MemberAccessExpression n, object data)
        {
            return visitChildren(n, data, n.Left, n.Right);
        }

        public virtual object VisitBaseReferenceExpression(BaseAccessExpression n, object data)
        {
            return visitChildren(n, data, n.Expression);
        }

        public virtual object VisitArgument(ArgumentNode n, object data)
        {
            return visitChildren(n, data, n.Expression);
        }

        public virtual object VisitInvocationExpression(InvocationExpression n, object data)
        {
            return visitChildren(n, data, n.LeftSide, n.ArgumentList);
        }

        public virtual object VisitElementAccessExpression(ElementAccessExpression n, object data)
        {
            return visitChildren(n, data, n.LeftSide, n.Expressions);
        }

        public virtual object VisitParenthesizedExpression(ParenthesizedExpression n, object data)
        {
            return visitChildren(n, data, n.Expression);
        }

        public virtual object VisitObjectCreateExpression(ObjectCreationExpression n, object data)
        {
            return visitChildren(n, data, n.Type, n.ArgumentList, n.Initializer);
        }

        public virtual object VisitArrayCreateExpression(ArrayCreationExpression n, object data)
        {
            return visitChildren(n, data, n.Type, n.RankSpecifier, n.Initializer);
        }

        public virtual object VisitArrayInitializerExpression(ArrayInitializerExpression n, object data)
        {
            return visitChildren(n, data, n.Expressions);
        }

        public virtual object VisitAssignmentExpression(AssignmentExpression n, object data)
        {
            return visitChildren(n, data, n.Variable, n.RightSide);
        }

        public virtual object VisitBinaryOperatorExpression(BinaryExpression n, object data)
        {
            return visitChildren(n, data, n.Left, n.Right);
        }

        public virtual object VisitConditionalExpression(ConditionalExpression n, object data)
        {
            return visitChildren(n, data, n.Test, n.Left, n.Right);
        }

        public virtual object VisitUnaryExpression(UnaryExpression n, object data)
        {
            return visitChildren(n, data, n is UnaryCastExpression ? ((UnaryCastExpression)n).Type : null, n.Child);
        }

        public virtual object VisitPostIncrementExpression(PostIncrementExpression n, object data)
        {
            return visitChildren(n, data, n.Expression);
        }

        public virtual object VisitPostDecrementExpression(PostDecrementExpression n, object data)
        {
            return visitChildren(n, data, n.Expression);
        }

        public virtual object VisitTypeOfExpression(TypeOfExpression n, object data)
        {
            return visitChildren(n, data, n.Expression);
        }

        public virtual object VisitDefaultValueExpression(DefaultConstantExpression n, object data)
        {
            return visitChildren(n, data, n.Type);
        }

        public virtual object VisitConstantExpressions(ConstantExpression n, object data)
        {
            return visitChildren(n, data, n.Value);
        }

        public virtual object VisitRefNode(RefNode n, object data)
        {
            return visitChildren(n, data, n.VariableReference);
        }

        public virtual object VisitOutNode(OutNode n, object data)
        {
            return visitChildren(n, data, n.VariableReference);
        }

        public virtual object VisitLambdaExpression(LambdaExpression n, object data)
        {
            return visitChildren(n, data, n.Params, n.RightSide);
        }

        public virtual object VisitAnonymousMethodExpression(AnonymousMethodNode n, object data)
        {
            return visitChildren(n, data, n.Parameters, n.StatementBlock);
        }

        public virtual object VisitLinqQueryExpression(LinqQueryExpression n, object data)
        {
            return visitChildren(n, data, n.FromExpressions, n.Where, n.OrderBy, n.Initializer, n.By);
        }

        public virtual object VisitFromExpression(FromExpression n, object data)
        {
            return visitChildren(n, data, n.Collection);
        }

        public virtual object VisitOrdering(OrderingNode n, object data)
        {
            return visitChildren(n, data, n.Expression);
        }

        public virtual object VisitBooleanPrimitive(BooleanPrimitive n, object data)
        {
            return visitChildren(n, data);
        }

        public virtual object VisitCharPrimitive(CharPrimitive n, object data)
        {
            return visitChildren(n, data);
        }

        public virtual object VisitIntegralPrimitive(IntegralPrimitive n, object data)
        {
            return visitChildren(n, data);
        }

        public virtual object VisitRealPrimitive(RealPrimitive n, object data)
        {
            return visitChildren(n, data);
        }

        public virtual object VisitDecimalPrimitive(DecimalPrimitive n, object data)
        {
            return visitChildren(n, data);
        }

        public virtual object VisitStringPrimitive(StringPrimitive n, object data)
        {
            return visitChildren(n, data);
        }

        public virtual object VisitNullPrimitive(NullPrimitive n, object data)
        {
            return visitChildren(n, data);
        }

        public virtual object VisitVoidPrimitive(VoidPrimitive n, object data)
        {
            return visitChildren(n, data);
        }

    }
}
