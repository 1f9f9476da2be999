// Stand-in for the parsing half of the "DDW" C# parser that the translation tool calls: turns
// Roslyn's C# syntax tree into the DDW node shapes the tool's visitors read. Own code.
using System.Collections.Generic;
using System.Linq;
using DDW;
using DDW.Collections;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace CMicroParser
{
    internal class SyntaxConverter
    {
        /// <summary>The receivers of the "a?.b" expressions being converted, innermost on top.</summary>
        private readonly Stack<ExpressionNode> conditionalReceivers = new Stack<ExpressionNode>();

        public CompilationUnitNode Convert(CompilationUnitSyntax unit)
        {
            CompilationUnitNode node = new CompilationUnitNode();
            node.RelatedToken = TokenOf(unit);
            node.DefaultNamespace.RelatedToken = node.RelatedToken;
            foreach (AttributeListSyntax list in unit.AttributeLists)
            {
                addAttributes(node.Attributes, list);
            }
            addUsings(node.DefaultNamespace, unit.Usings);
            foreach (MemberDeclarationSyntax member in unit.Members)
            {
                addNamespaceMember(node.DefaultNamespace, node.Namespaces, member);
            }
            return node;
        }

        #region tokens
        internal static Token TokenOf(SyntaxNode syntax)
        {
            return TokenOf(syntax.GetFirstToken());
        }

        internal static Token TokenOf(SyntaxToken token)
        {
            FileLinePositionSpan pos = token.GetLocation().GetLineSpan();
            return new Token(TokenIdOf(token.Kind()), token.Text, pos.StartLinePosition.Line + 1, pos.StartLinePosition.Character + 1);
        }

        internal static TokenID TokenIdOf(SyntaxKind kind)
        {
            switch (kind)
            {
                case SyntaxKind.IdentifierToken: return TokenID.Identifier;
                case SyntaxKind.StringLiteralToken: return TokenID.StringLiteral;
                case SyntaxKind.CharacterLiteralToken: return TokenID.CharLiteral;
                case SyntaxKind.NumericLiteralToken: return TokenID.IntLiteral;
                case SyntaxKind.DotToken: return TokenID.Dot;
                case SyntaxKind.MinusGreaterThanToken: return TokenID.MinusGreater;
                case SyntaxKind.ColonColonToken: return TokenID.ColonColon;
                case SyntaxKind.PlusToken: return TokenID.Plus;
                case SyntaxKind.MinusToken: return TokenID.Minus;
                case SyntaxKind.AsteriskToken: return TokenID.Times;
                case SyntaxKind.SlashToken: return TokenID.Divide;
                case SyntaxKind.PercentToken: return TokenID.Modulo;
                case SyntaxKind.ExclamationToken: return TokenID.Not;
                case SyntaxKind.TildeToken: return TokenID.Tilde;
                case SyntaxKind.PlusPlusToken: return TokenID.PlusPlus;
                case SyntaxKind.MinusMinusToken: return TokenID.MinusMinus;
                case SyntaxKind.AmpersandToken: return TokenID.Ampersand;
                case SyntaxKind.BarToken: return TokenID.Pipe;
                case SyntaxKind.CaretToken: return TokenID.Hat;
                case SyntaxKind.LessThanLessThanToken: return TokenID.ShiftLeft;
                case SyntaxKind.GreaterThanGreaterThanToken: return TokenID.ShiftRight;
                case SyntaxKind.AmpersandAmpersandToken: return TokenID.DoubleAmpersand;
                case SyntaxKind.BarBarToken: return TokenID.DoublePipe;
                case SyntaxKind.EqualsEqualsToken: return TokenID.Equal;
                case SyntaxKind.ExclamationEqualsToken: return TokenID.NotEqual;
                case SyntaxKind.LessThanToken: return TokenID.LessThan;
                case SyntaxKind.GreaterThanToken: return TokenID.GreaterThan;
                case SyntaxKind.LessThanEqualsToken: return TokenID.LessOrEqual;
                case SyntaxKind.GreaterThanEqualsToken: return TokenID.GreaterOrEqual;
                case SyntaxKind.QuestionQuestionToken: return TokenID.QuestionQuestion;
                case SyntaxKind.IsKeyword: return TokenID.Is;
                case SyntaxKind.AsKeyword: return TokenID.As;
                case SyntaxKind.InKeyword: return TokenID.In;
                case SyntaxKind.EqualsToken: return TokenID.Assign;
                case SyntaxKind.QuestionQuestionEqualsToken: return TokenID.ColonAssign;
                case SyntaxKind.PlusEqualsToken: return TokenID.PlusAssign;
                case SyntaxKind.MinusEqualsToken: return TokenID.MinusAssign;
                case SyntaxKind.AsteriskEqualsToken: return TokenID.StarAssign;
                case SyntaxKind.SlashEqualsToken: return TokenID.DivAssign;
                case SyntaxKind.PercentEqualsToken: return TokenID.ModAssign;
                case SyntaxKind.AmpersandEqualsToken: return TokenID.AndAssign;
                case SyntaxKind.BarEqualsToken: return TokenID.OrAssign;
                case SyntaxKind.CaretEqualsToken: return TokenID.XOrAssign;
                case SyntaxKind.LessThanLessThanEqualsToken: return TokenID.ShiftLeftAssign;
                case SyntaxKind.GreaterThanGreaterThanEqualsToken: return TokenID.SignedShiftRight;
                case SyntaxKind.EndOfFileToken: return TokenID.Eof;
                default:
                    return SyntaxFacts.IsKeywordKind(kind) ? TokenID.Keyword : TokenID.Invalid;
            }
        }
        #endregion

        #region namespaces and types
        private void addUsings(NamespaceNode ns, SyntaxList<UsingDirectiveSyntax> usings)
        {
            foreach (UsingDirectiveSyntax u in usings)
            {
                UsingDirectiveNode node = new UsingDirectiveNode();
                node.RelatedToken = TokenOf(u);
                if (u.Alias != null)
                {
                    node.AliasName = new IdentifierExpression(u.Alias.Name.Identifier.Text, TokenOf(u.Alias));
                }
                node.Target = u.Name != null ? convertType(u.Name) : new TypeNode(qualified(u.NamespaceOrType.ToString(), u.NamespaceOrType), TokenOf(u.NamespaceOrType));
                ns.UsingDirectives.Add(node);
            }
        }

        private void addNamespaceMember(NamespaceNode ns, NodeCollection<NamespaceNode> namespaces, MemberDeclarationSyntax member)
        {
            BaseNamespaceDeclarationSyntax nsSyntax = member as BaseNamespaceDeclarationSyntax;
            if (nsSyntax != null)
            {
                NamespaceNode inner = new NamespaceNode();
                inner.RelatedToken = TokenOf(nsSyntax);
                inner.Name = qualified(nsSyntax.Name);
                addUsings(inner, nsSyntax.Usings);
                foreach (MemberDeclarationSyntax m in nsSyntax.Members)
                {
                    addNamespaceMember(inner, inner.Namespaces, m);
                }
                namespaces.Add(inner);
                return;
            }
            BaseNode type = convertTypeDeclaration(member);
            if (type is StructNode) ns.Structs.Add((StructNode)type);
            else if (type is ClassNode) ns.Classes.Add((ClassNode)type);
            else if (type is EnumNode) ns.Enums.Add((EnumNode)type);
            else if (type is DelegateNode) ns.Delegates.Add((DelegateNode)type);
        }

        /// <summary>A class, struct, record, enum or delegate; null for anything else (interfaces,
        /// which the tool does not translate, among them).</summary>
        private BaseNode convertTypeDeclaration(MemberDeclarationSyntax member)
        {
            TypeDeclarationSyntax typeSyntax = member as TypeDeclarationSyntax;
            if (typeSyntax != null && !(typeSyntax is InterfaceDeclarationSyntax))
            {
                ConstructedTypeNode node;
                if (typeSyntax is StructDeclarationSyntax || typeSyntax.IsKind(SyntaxKind.RecordStructDeclaration))
                {
                    node = new StructNode();
                }
                else
                {
                    node = new ClassDeclaration();
                }
                node.RelatedToken = TokenOf(typeSyntax);
                node.Name = new IdentifierExpression(typeSyntax.Identifier.Text, TokenOf(typeSyntax.Identifier));
                node.Generic = generic(typeSyntax.TypeParameterList, typeSyntax.ConstraintClauses);
                if (typeSyntax.BaseList != null)
                {
                    foreach (BaseTypeSyntax b in typeSyntax.BaseList.Types)
                    {
                        node.BaseClasses.Add(convertType(b.Type));
                    }
                }
                foreach (MemberDeclarationSyntax m in typeSyntax.Members)
                {
                    addTypeMember(node, m);
                }
                return node;
            }
            EnumDeclarationSyntax enumSyntax = member as EnumDeclarationSyntax;
            if (enumSyntax != null)
            {
                EnumNode node = new EnumNode();
                node.RelatedToken = TokenOf(enumSyntax);
                node.Name = new IdentifierExpression(enumSyntax.Identifier.Text, TokenOf(enumSyntax.Identifier));
                NodeCollection<EnumNode> members = new NodeCollection<EnumNode>();
                foreach (EnumMemberDeclarationSyntax m in enumSyntax.Members)
                {
                    EnumNode e = new EnumNode();
                    e.RelatedToken = TokenOf(m);
                    e.Name = new IdentifierExpression(m.Identifier.Text, TokenOf(m.Identifier));
                    if (m.EqualsValue != null)
                    {
                        e.Value = convertExpr(m.EqualsValue.Value);
                    }
                    members.Add(e);
                }
                node.Value = members;
                return node;
            }
            DelegateDeclarationSyntax delegateSyntax = member as DelegateDeclarationSyntax;
            if (delegateSyntax != null)
            {
                DelegateNode node = new DelegateNode();
                node.RelatedToken = TokenOf(delegateSyntax);
                node.Name = new IdentifierExpression(delegateSyntax.Identifier.Text, TokenOf(delegateSyntax.Identifier));
                node.Type = convertType(delegateSyntax.ReturnType);
                addParams(node.Params, delegateSyntax.ParameterList);
                return node;
            }
            return null;
        }

        private void addTypeMember(ConstructedTypeNode type, MemberDeclarationSyntax m)
        {
            BaseNode nested = convertTypeDeclaration(m);
            if (nested != null)
            {
                if (nested is StructNode) type.Structs.Add((StructNode)nested);
                else if (nested is ClassNode) type.Classes.Add((ClassNode)nested);
                else if (nested is EnumNode) type.Enums.Add((EnumNode)nested);
                else if (nested is DelegateNode) type.Delegates.Add((DelegateNode)nested);
                return;
            }

            MemberModifier mods = m.Modifiers.Count > 0 ? modifiers(m.Modifiers) : MemberModifier.Empty;
            FieldDeclarationSyntax field = m as FieldDeclarationSyntax;
            if (field != null)
            {
                bool isConst = field.Modifiers.Any(SyntaxKind.ConstKeyword);
                if (field.Modifiers.Any(SyntaxKind.FixedKeyword))
                {
                    foreach (VariableDeclaratorSyntax v in field.Declaration.Variables)
                    {
                        FixedBufferNode buffer = new FixedBufferNode();
                        fillMember(buffer, field, mods, field.Declaration.Type);
                        buffer.Names.Add(qualified(v.Identifier.Text, v));
                        if (v.ArgumentList != null && v.ArgumentList.Arguments.Count > 0)
                        {
                            buffer.FixedBufferSize = convertExpr(v.ArgumentList.Arguments[0].Expression);
                        }
                        type.FixedBuffers.Add(buffer);
                    }
                    return;
                }
                foreach (VariableDeclaratorSyntax v in field.Declaration.Variables)
                {
                    MemberNode node = isConst ? (MemberNode)new ConstantNode() : new FieldNode();
                    fillMember(node, field, mods, field.Declaration.Type);
                    node.RelatedToken = TokenOf(v);
                    node.Names.Add(qualified(v.Identifier.Text, v));
                    if (v.Initializer != null)
                    {
                        node.Value = initialValue(field.Declaration.Type, v.Initializer.Value);
                    }
                    if (isConst) type.Constants.Add((ConstantNode)node);
                    else type.Fields.Add((FieldNode)node);
                }
                return;
            }
            EventFieldDeclarationSyntax eventField = m as EventFieldDeclarationSyntax;
            if (eventField != null)
            {
                EventNode node = new EventNode();
                fillMember(node, eventField, mods, eventField.Declaration.Type);
                foreach (VariableDeclaratorSyntax v in eventField.Declaration.Variables)
                {
                    node.Names.Add(qualified(v.Identifier.Text, v));
                    if (v.Initializer != null)
                    {
                        node.Value = convertExpr(v.Initializer.Value);
                    }
                }
                type.Events.Add(node);
                return;
            }
            EventDeclarationSyntax eventSyntax = m as EventDeclarationSyntax;
            if (eventSyntax != null)
            {
                EventNode node = new EventNode();
                fillMember(node, eventSyntax, mods, eventSyntax.Type);
                node.Names.Add(memberName(eventSyntax.ExplicitInterfaceSpecifier, eventSyntax.Identifier));
                if (eventSyntax.AccessorList != null)
                {
                    foreach (AccessorDeclarationSyntax a in eventSyntax.AccessorList.Accessors)
                    {
                        AccessorNode accessor = accessorNode(a);
                        if (a.IsKind(SyntaxKind.AddAccessorDeclaration)) node.AddBlock = accessor;
                        else node.RemoveBlock = accessor;
                    }
                }
                type.Events.Add(node);
                return;
            }
            PropertyDeclarationSyntax property = m as PropertyDeclarationSyntax;
            if (property != null)
            {
                PropertyNode node = new PropertyNode();
                fillMember(node, property, mods, property.Type);
                node.Names.Add(memberName(property.ExplicitInterfaceSpecifier, property.Identifier));
                if (property.Initializer != null)
                {
                    node.Value = convertExpr(property.Initializer.Value);
                }
                if (property.ExpressionBody != null)
                {
                    node.Getter = new AccessorNode();
                    node.Getter.RelatedToken = TokenOf(property.ExpressionBody);
                    node.Getter.Kind = "get";
                    node.Getter.StatementBlock = expressionBody(property.ExpressionBody.Expression, true);
                }
                else if (property.AccessorList != null)
                {
                    foreach (AccessorDeclarationSyntax a in property.AccessorList.Accessors)
                    {
                        AccessorNode accessor = accessorNode(a);
                        if (a.IsKind(SyntaxKind.GetAccessorDeclaration)) node.Getter = accessor;
                        else node.Setter = accessor;
                    }
                }
                type.Properties.Add(node);
                return;
            }
            IndexerDeclarationSyntax indexer = m as IndexerDeclarationSyntax;
            if (indexer != null)
            {
                IndexerNode node = new IndexerNode();
                fillMember(node, indexer, mods, indexer.Type);
                node.Names.Add(qualified("this", indexer));
                addParams(node.Params, indexer.ParameterList);
                if (indexer.ExpressionBody != null)
                {
                    node.Getter = new AccessorNode();
                    node.Getter.Kind = "get";
                    node.Getter.StatementBlock = expressionBody(indexer.ExpressionBody.Expression, true);
                }
                else if (indexer.AccessorList != null)
                {
                    foreach (AccessorDeclarationSyntax a in indexer.AccessorList.Accessors)
                    {
                        AccessorNode accessor = accessorNode(a);
                        if (a.IsKind(SyntaxKind.GetAccessorDeclaration)) node.Getter = accessor;
                        else node.Setter = accessor;
                    }
                }
                type.Indexers.Add(node);
                return;
            }
            MethodDeclarationSyntax method = m as MethodDeclarationSyntax;
            if (method != null)
            {
                MethodNode node = new MethodNode();
                fillMember(node, method, mods, method.ReturnType);
                node.Names.Add(memberName(method.ExplicitInterfaceSpecifier, method.Identifier));
                node.Generic = generic(method.TypeParameterList, method.ConstraintClauses);
                addParams(node.Params, method.ParameterList);
                bool returnsValue = !(method.ReturnType is PredefinedTypeSyntax && ((PredefinedTypeSyntax)method.ReturnType).Keyword.IsKind(SyntaxKind.VoidKeyword));
                node.StatementBlock = body(method.Body, method.ExpressionBody, returnsValue);
                node.IsIterator = containsYield(method);
                type.Methods.Add(node);
                return;
            }
            ConstructorDeclarationSyntax ctor = m as ConstructorDeclarationSyntax;
            if (ctor != null)
            {
                ConstructorNode node = new ConstructorNode();
                fillMember(node, ctor, mods, null);
                node.Type = new TypeNode(qualified(ctor.Identifier.Text, ctor), TokenOf(ctor.Identifier));
                node.Names.Add(qualified(ctor.Identifier.Text, ctor));
                node.IsStaticConstructor = ctor.Modifiers.Any(SyntaxKind.StaticKeyword);
                addParams(node.Params, ctor.ParameterList);
                if (ctor.Initializer != null)
                {
                    node.HasThis = ctor.Initializer.IsKind(SyntaxKind.ThisConstructorInitializer);
                    node.HasBase = !node.HasThis;
                    addArguments(node.ThisBaseArgs, ctor.Initializer.ArgumentList.Arguments);
                }
                node.StatementBlock = body(ctor.Body, ctor.ExpressionBody, false);
                type.Constructors.Add(node);
                return;
            }
            DestructorDeclarationSyntax destructor = m as DestructorDeclarationSyntax;
            if (destructor != null)
            {
                DestructorNode node = new DestructorNode();
                fillMember(node, destructor, mods, null);
                node.Names.Add(qualified(destructor.Identifier.Text, destructor));
                node.StatementBlock = body(destructor.Body, destructor.ExpressionBody, false);
                type.Destructors.Add(node);
                return;
            }
            BaseMethodDeclarationSyntax op = m as BaseMethodDeclarationSyntax;
            if (op is OperatorDeclarationSyntax || op is ConversionOperatorDeclarationSyntax)
            {
                OperatorNode node = new OperatorNode();
                TypeSyntax returnType = op is OperatorDeclarationSyntax ? ((OperatorDeclarationSyntax)op).ReturnType : ((ConversionOperatorDeclarationSyntax)op).Type;
                fillMember(node, op, mods, returnType);
                node.Operator = op is OperatorDeclarationSyntax ? ((OperatorDeclarationSyntax)op).OperatorToken.Text : ((ConversionOperatorDeclarationSyntax)op).ImplicitOrExplicitKeyword.Text;
                node.Names.Add(qualified("op_" + node.Operator, op));
                addParams(node.Params, op.ParameterList);
                node.StatementBlock = body(op.Body, op.ExpressionBody, true);
                type.Operators.Add(node);
            }
        }

        private void fillMember(MemberNode node, MemberDeclarationSyntax syntax, MemberModifier mods, TypeSyntax type)
        {
            node.RelatedToken = TokenOf(syntax);
            node.Modifiers = mods;
            if (type != null)
            {
                node.Type = convertType(type);
            }
        }

        private QualifiedIdentifierExpression memberName(ExplicitInterfaceSpecifierSyntax explicitInterface, SyntaxToken identifier)
        {
            QualifiedIdentifierExpression name = explicitInterface != null ? qualified(explicitInterface.Name) : new QualifiedIdentifierExpression(TokenOf(identifier));
            if (explicitInterface != null)
            {
                name.Generic = null;
            }
            name.Expressions.Add(new IdentifierExpression(identifier.ValueText, TokenOf(identifier)));
            return name;
        }

        private AccessorNode accessorNode(AccessorDeclarationSyntax a)
        {
            AccessorNode node = new AccessorNode();
            node.RelatedToken = TokenOf(a);
            node.Kind = a.Keyword.ValueText;
            if (a.Body == null && a.ExpressionBody == null)
            {
                node.IsAbstractOrInterface = true;
                node.StatementBlock = new BlockStatement();
            }
            else
            {
                node.StatementBlock = body(a.Body, a.ExpressionBody, a.IsKind(SyntaxKind.GetAccessorDeclaration));
            }
            return node;
        }

        /// <summary>A member body; "=> x" becomes a block holding "return x;" (or "x;").
        /// A member without a body gets an empty block.</summary>
        private BlockStatement body(BlockSyntax block, ArrowExpressionClauseSyntax arrow, bool returnsValue)
        {
            if (block != null)
            {
                return convertBlock(block);
            }
            if (arrow != null)
            {
                return expressionBody(arrow.Expression, returnsValue);
            }
            return new BlockStatement();
        }

        private BlockStatement expressionBody(ExpressionSyntax expression, bool returnsValue)
        {
            BlockStatement block = new BlockStatement();
            block.HasBraces = true;
            block.RelatedToken = TokenOf(expression);
            ExpressionNode value = convertExpr(expression);
            if (returnsValue)
            {
                ReturnStatement ret = new ReturnStatement();
                ret.RelatedToken = value.RelatedToken;
                ret.ReturnValue = value;
                block.Statements.Add(ret);
            }
            else
            {
                block.Statements.Add(new ExpressionStatement(value));
            }
            return block;
        }

        private static bool containsYield(SyntaxNode method)
        {
            foreach (SyntaxNode n in method.DescendantNodes(x => !(x is LambdaExpressionSyntax) && !(x is AnonymousMethodExpressionSyntax) && !(x is LocalFunctionStatementSyntax)))
            {
                if (n is YieldStatementSyntax)
                {
                    return true;
                }
            }
            return false;
        }

        private static MemberModifier modifiers(SyntaxTokenList tokens)
        {
            MemberModifier result = MemberModifier.Empty;
            foreach (SyntaxToken t in tokens)
            {
                switch (t.Kind())
                {
                    case SyntaxKind.NewKeyword: result |= MemberModifier.New; break;
                    case SyntaxKind.PublicKeyword: result |= MemberModifier.Public; break;
                    case SyntaxKind.ProtectedKeyword: result |= MemberModifier.Protected; break;
                    case SyntaxKind.InternalKeyword: result |= MemberModifier.Internal; break;
                    case SyntaxKind.PrivateKeyword: result |= MemberModifier.Private; break;
                    case SyntaxKind.AbstractKeyword: result |= MemberModifier.Abstract; break;
                    case SyntaxKind.SealedKeyword: result |= MemberModifier.Sealed; break;
                    case SyntaxKind.StaticKeyword: result |= MemberModifier.Static; break;
                    case SyntaxKind.VirtualKeyword: result |= MemberModifier.Virtual; break;
                    case SyntaxKind.OverrideKeyword: result |= MemberModifier.Override; break;
                    case SyntaxKind.ExternKeyword: result |= MemberModifier.Extern; break;
                    case SyntaxKind.ReadOnlyKeyword: result |= MemberModifier.Readonly; break;
                    case SyntaxKind.VolatileKeyword: result |= MemberModifier.Volatile; break;
                    case SyntaxKind.UnsafeKeyword: result |= MemberModifier.Unsafe; break;
                    case SyntaxKind.PartialKeyword: result |= MemberModifier.Partial; break;
                    case SyntaxKind.AsyncKeyword: result |= MemberModifier.Async; break;
                    case SyntaxKind.ConstKeyword: result |= MemberModifier.Const; break;
                }
            }
            return result;
        }

        private void addParams(NodeCollection<ParamDeclNode> target, BaseParameterListSyntax list)
        {
            if (list == null)
            {
                return;
            }
            foreach (ParameterSyntax p in list.Parameters)
            {
                target.Add(param(p));
            }
        }

        private ParamDeclNode param(ParameterSyntax p)
        {
            ParamDeclNode node = new ParamDeclNode(TokenOf(p));
            foreach (SyntaxToken t in p.Modifiers)
            {
                switch (t.Kind())
                {
                    case SyntaxKind.RefKeyword: node.Modifiers |= ParameterModifier.Ref; break;
                    case SyntaxKind.OutKeyword: node.Modifiers |= ParameterModifier.Out; break;
                    case SyntaxKind.ParamsKeyword: node.Modifiers |= ParameterModifier.Params; break;
                    case SyntaxKind.ThisKeyword: node.Modifiers |= ParameterModifier.This; break;
                    case SyntaxKind.InKeyword: node.Modifiers |= ParameterModifier.In; break;
                }
            }
            if (p.Type != null)
            {
                node.Type = convertType(p.Type);
            }
            node.Name = p.Identifier.Text;
            if (p.Default != null)
            {
                node.DefaultValue = convertExpr(p.Default.Value);
            }
            return node;
        }

        private void addAttributes(NodeCollection<AttributeNode> target, AttributeListSyntax list)
        {
            foreach (AttributeSyntax a in list.Attributes)
            {
                AttributeNode node = new AttributeNode();
                node.RelatedToken = TokenOf(a);
                node.Name = qualified(a.Name);
                if (a.ArgumentList != null)
                {
                    foreach (AttributeArgumentSyntax arg in a.ArgumentList.Arguments)
                    {
                        AttributeArgumentNode argNode = new AttributeArgumentNode();
                        argNode.RelatedToken = TokenOf(arg);
                        if (arg.NameEquals != null)
                        {
                            argNode.ArgumentName = new IdentifierExpression(arg.NameEquals.Name.Identifier.Text, TokenOf(arg.NameEquals));
                        }
                        else if (arg.NameColon != null)
                        {
                            argNode.ArgumentName = new IdentifierExpression(arg.NameColon.Name.Identifier.Text, TokenOf(arg.NameColon));
                        }
                        argNode.Expression = convertExpr(arg.Expression);
                        node.Arguments.Add(argNode);
                    }
                }
                target.Add(node);
            }
        }

        private GenericNode generic(TypeParameterListSyntax parameters, SyntaxList<TypeParameterConstraintClauseSyntax> clauses)
        {
            if (parameters == null)
            {
                return null;
            }
            GenericNode node = new GenericNode();
            foreach (TypeParameterSyntax p in parameters.Parameters)
            {
                node.TypeParameters.Add(new TypeParameterNode(new TypeNode(qualified(p.Identifier.Text, p), TokenOf(p)), TokenOf(p)));
            }
            foreach (TypeParameterConstraintClauseSyntax clause in clauses)
            {
                Constraint constraint = new Constraint();
                constraint.TypeParameter = new TypeParameterNode(new TypeNode(qualified(clause.Name.Identifier.Text, clause.Name), TokenOf(clause.Name)), TokenOf(clause.Name));
                foreach (TypeParameterConstraintSyntax c in clause.Constraints)
                {
                    ConstraintExpressionNode exp = new ConstraintExpressionNode();
                    TypeConstraintSyntax typeConstraint = c as TypeConstraintSyntax;
                    exp.Expression = typeConstraint != null ? (ExpressionNode)convertType(typeConstraint.Type) : new IdentifierExpression(c.ToString(), TokenOf(c));
                    constraint.ConstraintExpressions.Add(exp);
                }
                node.Constraints.Add(constraint);
            }
            return node;
        }
        #endregion

        #region names and types
        /// <summary>A dotted name (namespace, type name, member name) as one node.</summary>
        private QualifiedIdentifierExpression qualified(NameSyntax name)
        {
            QualifiedIdentifierExpression node = new QualifiedIdentifierExpression(TokenOf(name));
            addNameParts(node, name);
            return node;
        }

        private QualifiedIdentifierExpression qualified(string name, SyntaxNode at)
        {
            QualifiedIdentifierExpression node = new QualifiedIdentifierExpression(TokenOf(at));
            node.Expressions.Add(new IdentifierExpression(name, node.RelatedToken));
            return node;
        }

        private void addNameParts(QualifiedIdentifierExpression node, NameSyntax name)
        {
            QualifiedNameSyntax q = name as QualifiedNameSyntax;
            if (q != null)
            {
                addNameParts(node, q.Left);
                if (node.Generic != null)
                {
                    // A generic argument list in the middle of the name stays on its part.
                    IdentifierExpression last = (IdentifierExpression)node.Expressions[node.Expressions.Count - 1];
                    last.Generic = node.Generic;
                    node.Generic = null;
                }
                addNameParts(node, q.Right);
                return;
            }
            AliasQualifiedNameSyntax alias = name as AliasQualifiedNameSyntax;
            if (alias != null)
            {
                node.Expressions.Add(new IdentifierExpression(alias.Alias.Identifier.Text + "::", TokenOf(alias)));
                addNameParts(node, alias.Name);
                return;
            }
            GenericNameSyntax g = name as GenericNameSyntax;
            if (g != null)
            {
                node.Expressions.Add(new IdentifierExpression(g.Identifier.Text, TokenOf(g)));
                node.Generic = typeArguments(g.TypeArgumentList);
                return;
            }
            SimpleNameSyntax simple = name as SimpleNameSyntax;
            node.Expressions.Add(new IdentifierExpression(simple != null ? simple.Identifier.Text : name.ToString(), TokenOf(name)));
        }

        private GenericNode typeArguments(TypeArgumentListSyntax list)
        {
            GenericNode node = new GenericNode();
            foreach (TypeSyntax t in list.Arguments)
            {
                node.TypeParameters.Add(new TypeParameterNode(t is OmittedTypeArgumentSyntax ? new TypeNode(new QualifiedIdentifierExpression(TokenOf(t)), TokenOf(t)) : convertType(t), TokenOf(t)));
            }
            return node;
        }

        private TypeNode convertType(TypeSyntax type)
        {
            ArrayTypeSyntax array = type as ArrayTypeSyntax;
            if (array != null)
            {
                TypeNode element = convertType(array.ElementType);
                foreach (ArrayRankSpecifierSyntax rank in array.RankSpecifiers)
                {
                    element.RankSpecifiers.Add(rank.Rank);
                }
                return element;
            }
            NullableTypeSyntax nullable = type as NullableTypeSyntax;
            if (nullable != null)
            {
                TypeNode element = convertType(nullable.ElementType);
                element.IsNullable = true;
                return element;
            }
            PredefinedTypeSyntax predefined = type as PredefinedTypeSyntax;
            if (predefined != null)
            {
                return new PredefinedTypeNode(qualified(predefined.Keyword.ValueText, predefined), TokenOf(predefined));
            }
            NameSyntax name = type as NameSyntax;
            if (name != null)
            {
                return new TypeNode(qualified(name), TokenOf(name));
            }
            RefTypeSyntax refType = type as RefTypeSyntax;
            if (refType != null)
            {
                return convertType(refType.Type);
            }
            return new TypeNode(qualified(type.ToString(), type), TokenOf(type));
        }
        #endregion

        #region statements
        private BlockStatement convertBlock(BlockSyntax block)
        {
            BlockStatement node = new BlockStatement();
            node.RelatedToken = TokenOf(block);
            node.HasBraces = true;
            foreach (StatementSyntax s in block.Statements)
            {
                addStatement(node.Statements, s);
            }
            return node;
        }

        /// <summary>A loop or branch body as a block; a single statement gets a block without braces.</summary>
        private BlockStatement asBlock(StatementSyntax statement)
        {
            BlockSyntax block = statement as BlockSyntax;
            if (block != null)
            {
                return convertBlock(block);
            }
            BlockStatement node = new BlockStatement();
            if (statement != null)
            {
                node.RelatedToken = TokenOf(statement);
                addStatement(node.Statements, statement);
            }
            return node;
        }

        private void addStatement(NodeCollection<StatementNode> target, StatementSyntax s)
        {
            StatementNode node = convertStatement(s);
            if (node != null)
            {
                node.RelatedToken = TokenOf(s);
                target.Add(node);
            }
        }

        private StatementNode convertStatement(StatementSyntax s)
        {
            switch (s)
            {
                case BlockSyntax block:
                    return convertBlock(block);
                case LocalDeclarationStatementSyntax local:
                    {
                        LocalDeclaration declaration = localDeclaration(local.Declaration);
                        LocalDeclarationStatement node = new LocalDeclarationStatement();
                        node.Type = declaration.Type;
                        node.Declarators = declaration.Declarators;
                        return node;
                    }
                case ExpressionStatementSyntax expression:
                    return new ExpressionStatement(convertExpr(expression.Expression));
                case IfStatementSyntax ifSyntax:
                    {
                        IfStatement node = new IfStatement();
                        node.Test = convertExpr(ifSyntax.Condition);
                        node.Statements = asBlock(ifSyntax.Statement);
                        if (ifSyntax.Else != null)
                        {
                            node.ElseStatements = asBlock(ifSyntax.Else.Statement);
                        }
                        return node;
                    }
                case ForStatementSyntax forSyntax:
                    {
                        ForStatement node = new ForStatement();
                        if (forSyntax.Declaration != null)
                        {
                            node.Init.Add(localDeclaration(forSyntax.Declaration));
                        }
                        foreach (ExpressionSyntax e in forSyntax.Initializers)
                        {
                            node.Init.Add(convertExpr(e));
                        }
                        if (forSyntax.Condition != null)
                        {
                            node.Test = convertExpr(forSyntax.Condition);
                        }
                        foreach (ExpressionSyntax e in forSyntax.Incrementors)
                        {
                            node.Inc.Add(convertExpr(e));
                        }
                        node.Statements = asBlock(forSyntax.Statement);
                        return node;
                    }
                case ForEachStatementSyntax foreachSyntax:
                    {
                        ForEachStatement node = new ForEachStatement();
                        node.Iterator = new ParamDeclNode(TokenOf(foreachSyntax.Type));
                        node.Iterator.Type = convertType(foreachSyntax.Type);
                        node.Iterator.Name = foreachSyntax.Identifier.Text;
                        node.Collection = convertExpr(foreachSyntax.Expression);
                        node.Statements = asBlock(foreachSyntax.Statement);
                        return node;
                    }
                case WhileStatementSyntax whileSyntax:
                    {
                        WhileStatement node = new WhileStatement();
                        node.Test = convertExpr(whileSyntax.Condition);
                        node.Statements = asBlock(whileSyntax.Statement);
                        return node;
                    }
                case DoStatementSyntax doSyntax:
                    {
                        DoStatement node = new DoStatement();
                        node.Test = convertExpr(doSyntax.Condition);
                        node.Statements = asBlock(doSyntax.Statement);
                        return node;
                    }
                case SwitchStatementSyntax switchSyntax:
                    {
                        SwitchStatement node = new SwitchStatement();
                        node.Test = convertExpr(switchSyntax.Expression);
                        foreach (SwitchSectionSyntax section in switchSyntax.Sections)
                        {
                            CaseNode caseNode = new CaseNode();
                            caseNode.RelatedToken = TokenOf(section);
                            foreach (SwitchLabelSyntax label in section.Labels)
                            {
                                if (label is CaseSwitchLabelSyntax)
                                {
                                    caseNode.Ranges.Add(convertExpr(((CaseSwitchLabelSyntax)label).Value));
                                }
                                else if (label is DefaultSwitchLabelSyntax)
                                {
                                    caseNode.IsDefaultCase = true;
                                }
                                else if (label is CasePatternSwitchLabelSyntax && ((CasePatternSwitchLabelSyntax)label).Pattern is ConstantPatternSyntax)
                                {
                                    caseNode.Ranges.Add(convertExpr(((ConstantPatternSyntax)((CasePatternSwitchLabelSyntax)label).Pattern).Expression));
                                }
                            }
                            foreach (StatementSyntax st in section.Statements)
                            {
                                addStatement(caseNode.Statements, st);
                            }
                            node.Cases.Add(caseNode);
                        }
                        return node;
                    }
                case ReturnStatementSyntax ret:
                    {
                        ReturnStatement node = new ReturnStatement();
                        if (ret.Expression != null)
                        {
                            node.ReturnValue = convertExpr(ret.Expression);
                        }
                        return node;
                    }
                case BreakStatementSyntax _:
                    return new BreakStatement();
                case ContinueStatementSyntax _:
                    return new ContinueStatement();
                case GotoStatementSyntax gotoSyntax:
                    {
                        GotoStatement node = new GotoStatement();
                        node.IsCase = gotoSyntax.IsKind(SyntaxKind.GotoCaseStatement);
                        node.IsDefaultCase = gotoSyntax.IsKind(SyntaxKind.GotoDefaultStatement);
                        if (gotoSyntax.Expression != null)
                        {
                            node.Target = convertExpr(gotoSyntax.Expression);
                        }
                        return node;
                    }
                case LabeledStatementSyntax labeled:
                    {
                        LabeledStatement node = new LabeledStatement();
                        node.Name = new IdentifierExpression(labeled.Identifier.Text, TokenOf(labeled.Identifier));
                        node.Statement = convertStatement(labeled.Statement);
                        if (node.Statement != null)
                        {
                            node.Statement.RelatedToken = TokenOf(labeled.Statement);
                        }
                        return node;
                    }
                case ThrowStatementSyntax throwSyntax:
                    {
                        ThrowNode node = new ThrowNode();
                        if (throwSyntax.Expression != null)
                        {
                            node.ThrowExpression = convertExpr(throwSyntax.Expression);
                        }
                        return node;
                    }
                case TryStatementSyntax trySyntax:
                    {
                        TryStatement node = new TryStatement();
                        node.TryBlock = convertBlock(trySyntax.Block);
                        foreach (CatchClauseSyntax c in trySyntax.Catches)
                        {
                            CatchNode catchNode = new CatchNode();
                            catchNode.RelatedToken = TokenOf(c);
                            if (c.Declaration != null)
                            {
                                catchNode.ClassType = convertType(c.Declaration.Type);
                                if (!c.Declaration.Identifier.IsKind(SyntaxKind.None))
                                {
                                    catchNode.Identifier = new IdentifierExpression(c.Declaration.Identifier.Text, TokenOf(c.Declaration.Identifier));
                                }
                            }
                            catchNode.CatchBlock = convertBlock(c.Block);
                            node.CatchBlocks.Add(catchNode);
                        }
                        if (trySyntax.Finally != null)
                        {
                            node.FinallyBlock = new FinallyNode();
                            node.FinallyBlock.RelatedToken = TokenOf(trySyntax.Finally);
                            node.FinallyBlock.FinallyBlock = convertBlock(trySyntax.Finally.Block);
                        }
                        return node;
                    }
                case UsingStatementSyntax usingSyntax:
                    {
                        UsingStatement node = new UsingStatement();
                        node.Resource = usingSyntax.Declaration != null ? (ExpressionNode)localDeclaration(usingSyntax.Declaration) : convertExpr(usingSyntax.Expression);
                        node.Statements = asBlock(usingSyntax.Statement);
                        return node;
                    }
                case LockStatementSyntax lockSyntax:
                    {
                        LockStatement node = new LockStatement();
                        node.Target = convertExpr(lockSyntax.Expression);
                        node.Statements = asBlock(lockSyntax.Statement);
                        return node;
                    }
                case YieldStatementSyntax yieldSyntax:
                    {
                        YieldStatement node = new YieldStatement();
                        node.IsBreak = yieldSyntax.IsKind(SyntaxKind.YieldBreakStatement);
                        node.IsReturn = !node.IsBreak;
                        if (yieldSyntax.Expression != null)
                        {
                            node.ReturnValue = convertExpr(yieldSyntax.Expression);
                        }
                        return node;
                    }
                case CheckedStatementSyntax checkedSyntax:
                    return convertBlock(checkedSyntax.Block);
                case UnsafeStatementSyntax unsafeSyntax:
                    return convertBlock(unsafeSyntax.Block);
                case FixedStatementSyntax fixedSyntax:
                    return asBlock(fixedSyntax.Statement);
                default:
                    // Empty statements, local functions and forms the tool has no node for.
                    return null;
            }
        }

        private LocalDeclaration localDeclaration(VariableDeclarationSyntax declaration)
        {
            LocalDeclaration node = new LocalDeclaration(TokenOf(declaration));
            node.Type = convertType(declaration.Type);
            foreach (VariableDeclaratorSyntax v in declaration.Variables)
            {
                ExpressionNode initializer = v.Initializer != null ? initialValue(declaration.Type, v.Initializer.Value) : null;
                node.Declarators.Add(new Declarator(new IdentifierExpression(v.Identifier.Text, TokenOf(v.Identifier)), initializer, TokenOf(v)));
            }
            return node;
        }

        private ExpressionNode initialValue(TypeSyntax declaredType, ExpressionSyntax value)
        {
            return value is InitializerExpressionSyntax
                ? arrayCreationOf(declaredType, (InitializerExpressionSyntax)value)
                : convertExpr(value);
        }

        /// <summary>"int[] a = { 1, 2 }" reads as "new int[] { 1, 2 }".</summary>
        private ExpressionNode arrayCreationOf(TypeSyntax declaredType, InitializerExpressionSyntax initializer)
        {
            ArrayTypeSyntax array = declaredType as ArrayTypeSyntax;
            ArrayCreationExpression node = new ArrayCreationExpression(TokenOf(initializer));
            node.Type = array != null ? convertType(array.ElementType) : convertType(declaredType);
            if (array != null)
            {
                for (int i = 1; i < array.RankSpecifiers.Count; i++)
                {
                    node.AdditionalRankSpecifiers.Add(array.RankSpecifiers[i].Rank);
                }
            }
            node.Initializer = initializerOf(initializer);
            return node;
        }
        #endregion

        #region expressions
        private void addArguments(NodeCollection<ArgumentNode> target, SeparatedSyntaxList<ArgumentSyntax> arguments)
        {
            foreach (ArgumentSyntax a in arguments)
            {
                ArgumentNode node = new ArgumentNode(TokenOf(a));
                node.IsRef = a.RefKindKeyword.IsKind(SyntaxKind.RefKeyword);
                node.IsOut = a.RefKindKeyword.IsKind(SyntaxKind.OutKeyword);
                DeclarationExpressionSyntax declaration = a.Expression as DeclarationExpressionSyntax;
                if (declaration != null && declaration.Designation is SingleVariableDesignationSyntax)
                {
                    // "out var x" passes the new variable x.
                    SyntaxToken id = ((SingleVariableDesignationSyntax)declaration.Designation).Identifier;
                    node.Expression = new IdentifierExpression(id.ValueText, TokenOf(id));
                }
                else
                {
                    node.Expression = convertExpr(a.Expression);
                }
                target.Add(node);
            }
        }

        private NodeCollection<ArgumentNode> arguments(BaseArgumentListSyntax list)
        {
            NodeCollection<ArgumentNode> result = new NodeCollection<ArgumentNode>();
            if (list != null)
            {
                addArguments(result, list.Arguments);
            }
            return result;
        }

        private ArrayInitializerExpression initializerOf(InitializerExpressionSyntax initializer)
        {
            ArrayInitializerExpression node = new ArrayInitializerExpression(TokenOf(initializer));
            foreach (ExpressionSyntax e in initializer.Expressions)
            {
                node.Expressions.Add(convertExpr(e));
            }
            return node;
        }

        private ExpressionNode simpleName(SimpleNameSyntax name)
        {
            IdentifierExpression node = new IdentifierExpression(name.Identifier.Text, TokenOf(name));
            GenericNameSyntax g = name as GenericNameSyntax;
            if (g != null)
            {
                node.Generic = typeArguments(g.TypeArgumentList);
            }
            return node;
        }

        private ExpressionNode convertExpr(ExpressionSyntax e)
        {
            if (e == null)
            {
                return null;
            }
            Token token = TokenOf(e);
            switch (e)
            {
                case IdentifierNameSyntax id:
                    return new IdentifierExpression(id.Identifier.Text, token);
                case GenericNameSyntax g:
                    return simpleName(g);
                case ThisExpressionSyntax _:
                    return new IdentifierExpression("this", token);
                case BaseExpressionSyntax _:
                    return new IdentifierExpression("base", token);
                case PredefinedTypeSyntax _:
                case ArrayTypeSyntax _:
                case NullableTypeSyntax _:
                case QualifiedNameSyntax _:
                    return convertType((TypeSyntax)e);
                case AliasQualifiedNameSyntax alias:
                    return new MemberAccessExpression(new IdentifierExpression(alias.Alias.Identifier.Text, token), simpleName(alias.Name), TokenID.ColonColon);
                case MemberAccessExpressionSyntax ma:
                    {
                        TokenID kind = ma.IsKind(SyntaxKind.PointerMemberAccessExpression) ? TokenID.MinusGreater : TokenID.Dot;
                        if (ma.Expression is BaseExpressionSyntax)
                        {
                            return new BaseAccessExpression(simpleName(ma.Name), token);
                        }
                        return new MemberAccessExpression(convertExpr(ma.Expression), simpleName(ma.Name), kind);
                    }
                case ConditionalAccessExpressionSyntax ca:
                    {
                        conditionalReceivers.Push(convertExpr(ca.Expression));
                        try
                        {
                            return convertExpr(ca.WhenNotNull);
                        }
                        finally
                        {
                            conditionalReceivers.Pop();
                        }
                    }
                case MemberBindingExpressionSyntax mb:
                    return new MemberAccessExpression(conditionalReceivers.Peek(), simpleName(mb.Name), TokenID.Dot);
                case ElementBindingExpressionSyntax eb:
                    return new ElementAccessExpression(conditionalReceivers.Peek(), expressions(eb.ArgumentList));
                case InvocationExpressionSyntax inv:
                    {
                        IdentifierNameSyntax callee = inv.Expression as IdentifierNameSyntax;
                        if (callee != null && callee.Identifier.Text == "nameof" && inv.ArgumentList.Arguments.Count == 1)
                        {
                            string text = inv.ArgumentList.Arguments[0].Expression.ToString();
                            return new StringPrimitive(text.Substring(text.LastIndexOf('.') + 1), token);
                        }
                        return new InvocationExpression(convertExpr(inv.Expression), arguments(inv.ArgumentList));
                    }
                case ElementAccessExpressionSyntax ea:
                    {
                        if (ea.Expression is BaseExpressionSyntax)
                        {
                            return new BaseAccessExpression(new ElementAccessExpression(null, expressions(ea.ArgumentList)), token);
                        }
                        return new ElementAccessExpression(convertExpr(ea.Expression), expressions(ea.ArgumentList));
                    }
                case LiteralExpressionSyntax literal:
                    return convertLiteral(literal, token);
                case InterpolatedStringExpressionSyntax interpolated:
                    return convertInterpolated(interpolated, token);
                case ParenthesizedExpressionSyntax p:
                    return new ParenthesizedExpression(convertExpr(p.Expression), token);
                case CastExpressionSyntax cast:
                    return new UnaryCastExpression(convertType(cast.Type), convertExpr(cast.Expression), token);
                case PrefixUnaryExpressionSyntax prefix:
                    return new UnaryExpression(TokenIdOf(prefix.OperatorToken.Kind()), convertExpr(prefix.Operand), token);
                case PostfixUnaryExpressionSyntax postfix:
                    if (postfix.IsKind(SyntaxKind.PostIncrementExpression))
                    {
                        return new PostIncrementExpression(convertExpr(postfix.Operand));
                    }
                    if (postfix.IsKind(SyntaxKind.PostDecrementExpression))
                    {
                        return new PostDecrementExpression(convertExpr(postfix.Operand));
                    }
                    return convertExpr(postfix.Operand);
                case BinaryExpressionSyntax binary:
                    {
                        TokenID op = TokenIdOf(binary.OperatorToken.Kind());
                        ExpressionNode right = (op == TokenID.Is || op == TokenID.As) && binary.Right is TypeSyntax
                            ? convertType((TypeSyntax)binary.Right)
                            : convertExpr(binary.Right);
                        return new BinaryExpression(op, convertExpr(binary.Left), right);
                    }
                case IsPatternExpressionSyntax isPattern:
                    return convertIsPattern(isPattern, token);
                case AssignmentExpressionSyntax assignment:
                    {
                        ExpressionNode right = assignment.Right is InitializerExpressionSyntax
                            ? initializerOf((InitializerExpressionSyntax)assignment.Right)
                            : convertExpr(assignment.Right);
                        return new AssignmentExpression(TokenIdOf(assignment.OperatorToken.Kind()), primary(assignment.Left), right);
                    }
                case ConditionalExpressionSyntax conditional:
                    return new ConditionalExpression(convertExpr(conditional.Condition), convertExpr(conditional.WhenTrue), convertExpr(conditional.WhenFalse));
                case ObjectCreationExpressionSyntax creation:
                    {
                        ObjectCreationExpression node = new ObjectCreationExpression(convertType(creation.Type), arguments(creation.ArgumentList), token);
                        if (creation.Initializer != null)
                        {
                            node.Initializer = initializerOf(creation.Initializer);
                        }
                        return node;
                    }
                case ImplicitObjectCreationExpressionSyntax implicitCreation:
                    {
                        ObjectCreationExpression node = new ObjectCreationExpression(targetType(implicitCreation), arguments(implicitCreation.ArgumentList), token);
                        if (implicitCreation.Initializer != null)
                        {
                            node.Initializer = initializerOf(implicitCreation.Initializer);
                        }
                        return node;
                    }
                case AnonymousObjectCreationExpressionSyntax anonymous:
                    {
                        // "new { A = 1, B }" is an object with an initializer: "A = 1" an
                        // assignment, "B" a name standing for "B = B".
                        ObjectCreationExpression node = new ObjectCreationExpression(new PredefinedTypeNode(qualified("object", anonymous), token), new NodeCollection<ArgumentNode>(), token);
                        node.Initializer = new ArrayInitializerExpression(token);
                        foreach (AnonymousObjectMemberDeclaratorSyntax member in anonymous.Initializers)
                        {
                            ExpressionNode value = convertExpr(member.Expression);
                            node.Initializer.Expressions.Add(member.NameEquals != null
                                ? new AssignmentExpression(TokenID.Assign, new IdentifierExpression(member.NameEquals.Name.Identifier.Text, TokenOf(member.NameEquals)), value)
                                : value);
                        }
                        return node;
                    }
                case ArrayCreationExpressionSyntax arrayCreation:
                    {
                        ArrayCreationExpression node = new ArrayCreationExpression(token);
                        node.Type = convertType(arrayCreation.Type.ElementType);
                        for (int i = 0; i < arrayCreation.Type.RankSpecifiers.Count; i++)
                        {
                            ArrayRankSpecifierSyntax rank = arrayCreation.Type.RankSpecifiers[i];
                            if (i == 0)
                            {
                                foreach (ExpressionSyntax size in rank.Sizes)
                                {
                                    if (!(size is OmittedArraySizeExpressionSyntax))
                                    {
                                        node.RankSpecifier.Add(convertExpr(size));
                                    }
                                }
                            }
                            else
                            {
                                node.AdditionalRankSpecifiers.Add(rank.Rank);
                            }
                        }
                        if (arrayCreation.Initializer != null)
                        {
                            node.Initializer = initializerOf(arrayCreation.Initializer);
                        }
                        return node;
                    }
                case ImplicitArrayCreationExpressionSyntax implicitArray:
                    {
                        ArrayCreationExpression node = new ArrayCreationExpression(token);
                        node.Type = new PredefinedTypeNode(qualified("object", implicitArray), token);
                        node.Initializer = initializerOf(implicitArray.Initializer);
                        return node;
                    }
                case InitializerExpressionSyntax initializer:
                    return initializerOf(initializer);
                case TypeOfExpressionSyntax typeOf:
                    return new TypeOfExpression(convertType(typeOf.Type), token);
                case DefaultExpressionSyntax defaultSyntax:
                    return new DefaultConstantExpression(convertType(defaultSyntax.Type), token);
                case CheckedExpressionSyntax checkedSyntax:
                    return new ConstantExpression(convertExpr(checkedSyntax.Expression), token);
                case SimpleLambdaExpressionSyntax simpleLambda:
                    {
                        LambdaExpression node = new LambdaExpression(token);
                        node.Params.Add(param(simpleLambda.Parameter));
                        node.RightSide = lambdaBody(simpleLambda);
                        return node;
                    }
                case ParenthesizedLambdaExpressionSyntax lambda:
                    {
                        LambdaExpression node = new LambdaExpression(token);
                        addParams(node.Params, lambda.ParameterList);
                        node.RightSide = lambdaBody(lambda);
                        return node;
                    }
                case AnonymousMethodExpressionSyntax anonymous:
                    {
                        AnonymousMethodNode node = new AnonymousMethodNode(token);
                        addParams(node.Parameters, anonymous.ParameterList);
                        node.StatementBlock = convertBlock(anonymous.Block);
                        return node;
                    }
                case QueryExpressionSyntax query:
                    return convertQuery(query, token);
                case RefExpressionSyntax refSyntax:
                    return new RefNode(convertExpr(refSyntax.Expression), token);
                case DeclarationExpressionSyntax declaration:
                    return new IdentifierExpression(declaration.Designation.ToString(), token);
                case ThrowExpressionSyntax throwSyntax:
                    return convertExpr(throwSyntax.Expression);
                case AwaitExpressionSyntax awaitSyntax:
                    return convertExpr(awaitSyntax.Expression);
                default:
                    // Forms the tool has no node for are kept as their source text.
                    return new IdentifierExpression(e.ToString(), token);
            }
        }

        /// <summary>An operand that must be a primary expression (an assignment target); any
        /// other form is kept as its source text.</summary>
        private PrimaryExpression primary(ExpressionSyntax e)
        {
            ExpressionNode node = convertExpr(e);
            return node as PrimaryExpression ?? new IdentifierExpression(e.ToString(), node.RelatedToken);
        }

        private ExpressionList expressions(BracketedArgumentListSyntax list)
        {
            ExpressionList result = new ExpressionList();
            foreach (ArgumentSyntax a in list.Arguments)
            {
                result.Add(convertExpr(a.Expression));
            }
            return result;
        }

        private StatementNode lambdaBody(AnonymousFunctionExpressionSyntax lambda)
        {
            if (lambda.Block != null)
            {
                return convertBlock(lambda.Block);
            }
            ExpressionStatement statement = new ExpressionStatement(convertExpr(lambda.ExpressionBody));
            return statement;
        }

        /// <summary>The type a target-typed "new()" or "default" stands for: the declared type
        /// of the variable, parameter or property it initializes, or the return type of the method
        /// it is returned from; else object.</summary>
        private TypeNode targetType(ExpressionSyntax e)
        {
            SyntaxNode parent = e.Parent;
            if (parent is EqualsValueClauseSyntax)
            {
                VariableDeclarationSyntax declaration = parent.Parent != null ? parent.Parent.Parent as VariableDeclarationSyntax : null;
                if (declaration != null && !declaration.Type.IsVar)
                {
                    return convertType(declaration.Type);
                }
                ParameterSyntax parameter = parent.Parent as ParameterSyntax;
                if (parameter != null && parameter.Type != null)
                {
                    return convertType(parameter.Type);
                }
                PropertyDeclarationSyntax property = parent.Parent as PropertyDeclarationSyntax;
                if (property != null)
                {
                    return convertType(property.Type);
                }
            }
            if (parent is ReturnStatementSyntax)
            {
                MethodDeclarationSyntax method = parent.FirstAncestorOrSelf<MethodDeclarationSyntax>();
                if (method != null)
                {
                    return convertType(method.ReturnType);
                }
            }
            return new PredefinedTypeNode(qualified("object", e), TokenOf(e));
        }

        private ExpressionNode convertLiteral(LiteralExpressionSyntax literal, Token token)
        {
            switch (literal.Kind())
            {
                case SyntaxKind.TrueLiteralExpression:
                    return new BooleanPrimitive(true, token);
                case SyntaxKind.FalseLiteralExpression:
                    return new BooleanPrimitive(false, token);
                case SyntaxKind.NullLiteralExpression:
                    return new NullPrimitive(token);
                case SyntaxKind.CharacterLiteralExpression:
                    return new CharPrimitive((char)literal.Token.Value, token);
                case SyntaxKind.StringLiteralExpression:
                case SyntaxKind.Utf8StringLiteralExpression:
                    {
                        StringPrimitive node = new StringPrimitive(literal.Token.ValueText, token);
                        node.IsVerbatim = literal.Token.Text.StartsWith("@");
                        return node;
                    }
                case SyntaxKind.DefaultLiteralExpression:
                    return new DefaultConstantExpression(targetType(literal), token);
                case SyntaxKind.NumericLiteralExpression:
                    {
                        object value = literal.Token.Value;
                        string text = literal.Token.Text;
                        if (value is decimal)
                        {
                            return new DecimalPrimitive((decimal)value, text, token);
                        }
                        if (value is double || value is float)
                        {
                            return new RealPrimitive(System.Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture), text, token);
                        }
                        return new IntegralPrimitive(value, text, token);
                    }
                default:
                    return new IdentifierExpression(literal.ToString(), token);
            }
        }

        /// <summary>$"a{b}c" reads as "a" + (b) + "c".</summary>
        private ExpressionNode convertInterpolated(InterpolatedStringExpressionSyntax interpolated, Token token)
        {
            ExpressionNode result = null;
            foreach (InterpolatedStringContentSyntax content in interpolated.Contents)
            {
                ExpressionNode part;
                InterpolatedStringTextSyntax text = content as InterpolatedStringTextSyntax;
                if (text != null)
                {
                    part = new StringPrimitive(text.TextToken.ValueText, TokenOf(text));
                }
                else
                {
                    InterpolationSyntax interpolation = (InterpolationSyntax)content;
                    part = new ParenthesizedExpression(convertExpr(interpolation.Expression), TokenOf(interpolation));
                }
                result = result == null ? part : new BinaryExpression(TokenID.Plus, result, part);
            }
            if (result == null)
            {
                return new StringPrimitive(string.Empty, token);
            }
            if (!(result is BinaryExpression) && !(result is StringPrimitive))
            {
                result = new BinaryExpression(TokenID.Plus, new StringPrimitive(string.Empty, token), result);
            }
            return result;
        }

        /// <summary>"x is T", "x is T t" and "x is 5"/"x is null" as binary expressions.</summary>
        private ExpressionNode convertIsPattern(IsPatternExpressionSyntax isPattern, Token token)
        {
            ExpressionNode left = convertExpr(isPattern.Expression);
            switch (isPattern.Pattern)
            {
                case DeclarationPatternSyntax declaration:
                    return new BinaryExpression(TokenID.Is, left, convertType(declaration.Type));
                case TypePatternSyntax typePattern:
                    return new BinaryExpression(TokenID.Is, left, convertType(typePattern.Type));
                case ConstantPatternSyntax constant:
                    return new BinaryExpression(TokenID.Equal, left, convertExpr(constant.Expression));
                case UnaryPatternSyntax unary when unary.Pattern is ConstantPatternSyntax:
                    return new BinaryExpression(TokenID.NotEqual, left, convertExpr(((ConstantPatternSyntax)unary.Pattern).Expression));
                default:
                    return new IdentifierExpression(isPattern.ToString(), token);
            }
        }

        private ExpressionNode convertQuery(QueryExpressionSyntax query, Token token)
        {
            LinqQueryExpression node = new LinqQueryExpression(token);
            node.FromExpressions.Add(fromExpression(query.FromClause));
            QueryBodySyntax queryBody = query.Body;
            while (queryBody != null)
            {
                foreach (QueryClauseSyntax clause in queryBody.Clauses)
                {
                    switch (clause)
                    {
                        case FromClauseSyntax from:
                            node.FromExpressions.Add(fromExpression(from));
                            break;
                        case WhereClauseSyntax where:
                            {
                                ExpressionNode condition = convertExpr(where.Condition);
                                node.Where = node.Where == null ? condition : new BinaryExpression(TokenID.DoubleAmpersand, node.Where, condition);
                                break;
                            }
                        case OrderByClauseSyntax orderBy:
                            foreach (OrderingSyntax ordering in orderBy.Orderings)
                            {
                                node.OrderBy.Add(new OrderingNode(convertExpr(ordering.Expression), ordering.IsKind(SyntaxKind.DescendingOrdering)));
                            }
                            break;
                    }
                }
                SelectClauseSyntax select = queryBody.SelectOrGroup as SelectClauseSyntax;
                if (select != null)
                {
                    node.Initializer = convertExpr(select.Expression);
                }
                GroupClauseSyntax group = queryBody.SelectOrGroup as GroupClauseSyntax;
                if (group != null)
                {
                    node.Initializer = convertExpr(group.GroupExpression);
                    node.By = convertExpr(group.ByExpression);
                }
                queryBody = queryBody.Continuation != null ? queryBody.Continuation.Body : null;
            }
            return node;
        }

        private FromExpression fromExpression(FromClauseSyntax from)
        {
            FromExpression node = new FromExpression(TokenOf(from));
            node.Identifier = new IdentifierExpression(from.Identifier.Text, TokenOf(from.Identifier));
            if (from.Type != null)
            {
                node.Type = convertType(from.Type);
            }
            node.Collection = convertExpr(from.Expression);
            return node;
        }
        #endregion
    }
}
