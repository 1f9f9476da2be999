// Stand-in for the declaration nodes of the "DDW" C# parser that the translation tool walks
// (compilation unit, namespaces, using directives, classes/structs/interfaces, enums, delegates,
// fields, constants, properties and accessors, events, methods, constructors, parameters,
// attributes, modifiers). Own code.
using System;
using System.Text;
using DDW.Collections;

namespace DDW
{
    /// <summary>Something a visitor can be sent through: a node or a node collection.</summary>
    public interface IVisitableNode
    {
        object AcceptVisitor(AbstractVisitor visitor, object data);
    }

    [Flags]
    public enum MemberModifier
    {
        Empty = 0,
        New = 0x1,
        Public = 0x2,
        Protected = 0x4,
        Internal = 0x8,
        Private = 0x10,
        Abstract = 0x20,
        Sealed = 0x40,
        Static = 0x80,
        Virtual = 0x100,
        Override = 0x200,
        Extern = 0x400,
        Readonly = 0x800,
        Volatile = 0x1000,
        Unsafe = 0x2000,
        Partial = 0x4000,
        Async = 0x8000,
        Const = 0x10000,
    }

    [Flags]
    public enum ParameterModifier
    {
        Empty = 0,
        Ref = 0x1,
        Out = 0x2,
        Params = 0x4,
        This = 0x8,
        In = 0x10,
    }

    /// <summary>The parameter modifiers under their short name.</summary>
    public static class Modifier
    {
        public const ParameterModifier Ref = ParameterModifier.Ref;
        public const ParameterModifier Out = ParameterModifier.Out;
        public const ParameterModifier Params = ParameterModifier.Params;
    }

    public class CompilationUnitNode : BaseNode
    {
        /// <summary>Usings, types and namespaces outside any namespace declaration; its Name is null.</summary>
        public NamespaceNode DefaultNamespace = new NamespaceNode();
        public NodeCollection<NamespaceNode> Namespaces = new NodeCollection<NamespaceNode>();
        /// <summary>Assembly-level attributes.</summary>
        public NodeCollection<AttributeNode> Attributes = new NodeCollection<AttributeNode>();

        public override void ToSource(StringBuilder sb)
        {
            Attributes.ToSource(sb, " ");
            DefaultNamespace.ToSource(sb);
            Namespaces.ToSource(sb, " ");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitCompilationUnit(this, data);
        }
    }

    public class NamespaceNode : BaseNode
    {
        /// <summary>The dotted name; null for the compilation unit's default namespace.</summary>
        public QualifiedIdentifierExpression Name;
        public NodeCollection<UsingDirectiveNode> UsingDirectives = new NodeCollection<UsingDirectiveNode>();
        public NodeCollection<NamespaceNode> Namespaces = new NodeCollection<NamespaceNode>();
        public NodeCollection<ClassNode> Classes = new NodeCollection<ClassNode>();
        public NodeCollection<StructNode> Structs = new NodeCollection<StructNode>();
        public NodeCollection<EnumNode> Enums = new NodeCollection<EnumNode>();
        public NodeCollection<DelegateNode> Delegates = new NodeCollection<DelegateNode>();

        public override void ToSource(StringBuilder sb)
        {
            if (Name != null)
            {
                sb.Append("namespace ");
                Name.ToSource(sb);
                sb.Append(" { ");
            }
            UsingDirectives.ToSource(sb, " ");
            Namespaces.ToSource(sb, " ");
            Classes.ToSource(sb, " ");
            Structs.ToSource(sb, " ");
            Enums.ToSource(sb, " ");
            Delegates.ToSource(sb, " ");
            if (Name != null)
            {
                sb.Append(" }");
            }
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitNamespaceDeclaration(this, data);
        }
    }

    /// <summary>"using Target;" or "using AliasName = Target;". Target is a TypeNode.</summary>
    public class UsingDirectiveNode : BaseNode
    {
        public IdentifierExpression AliasName;
        public PrimaryExpression Target;

        public bool IsAlias
        {
            get { return AliasName != null; }
        }

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("using ");
            if (AliasName != null)
            {
                AliasName.ToSource(sb);
                sb.Append(" = ");
            }
            Target.ToSource(sb);
            sb.Append(";");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitUsingDirective(this, data);
        }
    }

    /// <summary>"[Name(Arguments)]".</summary>
    public class AttributeNode : BaseNode
    {
        public QualifiedIdentifierExpression Name;
        public NodeCollection<AttributeArgumentNode> Arguments = new NodeCollection<AttributeArgumentNode>();

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("[");
            Name.ToSource(sb);
            if (Arguments.Count > 0)
            {
                sb.Append("(");
                Arguments.ToSource(sb);
                sb.Append(")");
            }
            sb.Append("]");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitAttribute(this, data);
        }
    }

    /// <summary>One attribute argument; ArgumentName is set for "Name = value".</summary>
    public class AttributeArgumentNode : BaseNode
    {
        public IdentifierExpression ArgumentName;
        public ExpressionNode Expression;

        public override void ToSource(StringBuilder sb)
        {
            if (ArgumentName != null)
            {
                ArgumentName.ToSource(sb);
                sb.Append(" = ");
            }
            Expression.ToSource(sb);
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitAttributeArgument(this, data);
        }
    }

    /// <summary>Common part of classes and structs: name, bases and members.</summary>
    public abstract class ConstructedTypeNode : BaseNode
    {
        public IdentifierExpression Name;
        /// <summary>Generic parameters and their constraints, or null.</summary>
        public GenericNode Generic;
        /// <summary>The base class and interfaces, each a TypeNode.</summary>
        public NodeCollection<TypeNode> BaseClasses = new NodeCollection<TypeNode>();

        public NodeCollection<ClassNode> Classes = new NodeCollection<ClassNode>();
        public NodeCollection<StructNode> Structs = new NodeCollection<StructNode>();
        public NodeCollection<EnumNode> Enums = new NodeCollection<EnumNode>();
        public NodeCollection<DelegateNode> Delegates = new NodeCollection<DelegateNode>();
        public NodeCollection<ConstantNode> Constants = new NodeCollection<ConstantNode>();
        public NodeCollection<FieldNode> Fields = new NodeCollection<FieldNode>();
        public NodeCollection<PropertyNode> Properties = new NodeCollection<PropertyNode>();
        public NodeCollection<EventNode> Events = new NodeCollection<EventNode>();
        public NodeCollection<ConstructorNode> Constructors = new NodeCollection<ConstructorNode>();
        public NodeCollection<MethodNode> Methods = new NodeCollection<MethodNode>();
        public NodeCollection<IndexerNode> Indexers = new NodeCollection<IndexerNode>();
        public NodeCollection<OperatorNode> Operators = new NodeCollection<OperatorNode>();
        public NodeCollection<DestructorNode> Destructors = new NodeCollection<DestructorNode>();
        public NodeCollection<FixedBufferNode> FixedBuffers = new NodeCollection<FixedBufferNode>();

        protected abstract string Keyword { get; }

        public override void ToSource(StringBuilder sb)
        {
            sb.Append(Keyword);
            sb.Append(" ");
            Name.ToSource(sb);
            if (Generic != null)
            {
                Generic.ToSource(sb);
            }
            if (BaseClasses.Count > 0)
            {
                sb.Append(" : ");
                BaseClasses.ToSource(sb);
            }
            sb.Append(" { ");
            Constants.ToSource(sb, " ");
            Fields.ToSource(sb, " ");
            Properties.ToSource(sb, " ");
            Events.ToSource(sb, " ");
            Constructors.ToSource(sb, " ");
            Methods.ToSource(sb, " ");
            Classes.ToSource(sb, " ");
            Structs.ToSource(sb, " ");
            Enums.ToSource(sb, " ");
            sb.Append(" }");
        }
    }

    /// <summary>A class. The parser makes every class as a ClassDeclaration.</summary>
    public class ClassNode : ConstructedTypeNode
    {
        protected override string Keyword
        {
            get { return "class"; }
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitClassDeclaration(this, data);
        }
    }

    /// <summary>A class as declared in source.</summary>
    public class ClassDeclaration : ClassNode
    {
    }

    /// <summary>A struct; the tool handles it like a class.</summary>
    public class StructNode : ClassDeclaration
    {
        protected override string Keyword
        {
            get { return "struct"; }
        }
    }

    /// <summary>An enum declaration, whose Value is the NodeCollection of its members, or one
    /// member, whose Value is its initializer expression (or null).</summary>
    public class EnumNode : BaseNode
    {
        public IdentifierExpression Name;
        public IVisitableNode Value;

        public override void ToSource(StringBuilder sb)
        {
            NodeCollection<EnumNode> members = Value as NodeCollection<EnumNode>;
            if (members != null)
            {
                sb.Append("enum ");
                Name.ToSource(sb);
                sb.Append(" { ");
                members.ToSource(sb);
                sb.Append(" }");
            }
            else
            {
                Name.ToSource(sb);
                if (Value is BaseNode)
                {
                    sb.Append(" = ");
                    ((BaseNode)Value).ToSource(sb);
                }
            }
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitEnumDeclaration(this, data);
        }
    }

    /// <summary>"delegate Type Name(Params);".</summary>
    public class DelegateNode : BaseNode
    {
        public IdentifierExpression Name;
        public TypeNode Type;
        public NodeCollection<ParamDeclNode> Params = new NodeCollection<ParamDeclNode>();

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("delegate ");
            Type.ToSource(sb);
            sb.Append(" ");
            Name.ToSource(sb);
            sb.Append("(");
            Params.ToSource(sb);
            sb.Append(");");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitDelegateDeclaration(this, data);
        }
    }

    /// <summary>Common part of the members of a type: modifiers, attributes, names, type.</summary>
    public abstract class MemberNode : BaseNode
    {
        public MemberModifier Modifiers;
        /// <summary>The declared names; a field or event declaration may declare several.</summary>
        public NodeCollection<QualifiedIdentifierExpression> Names = new NodeCollection<QualifiedIdentifierExpression>();
        /// <summary>The member's type (for a method its return type).</summary>
        public TypeNode Type;
        /// <summary>The initializer of a field, constant or one-name event, or null.</summary>
        public ExpressionNode Value;

        protected void modifiersToSource(StringBuilder sb)
        {
            foreach (MemberModifier m in Enum.GetValues(typeof(MemberModifier)))
            {
                if (m != MemberModifier.Empty && (Modifiers & m) == m)
                {
                    sb.Append(m.ToString().ToLowerInvariant());
                    sb.Append(" ");
                }
            }
        }

        protected void headToSource(StringBuilder sb)
        {
            modifiersToSource(sb);
            if (Type != null)
            {
                Type.ToSource(sb);
                sb.Append(" ");
            }
            Names.ToSource(sb);
        }
    }

    public class FieldNode : MemberNode
    {
        public override void ToSource(StringBuilder sb)
        {
            headToSource(sb);
            if (Value != null)
            {
                sb.Append(" = ");
                Value.ToSource(sb);
            }
            sb.Append(";");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitFieldDeclaration(this, data);
        }
    }

    public class ConstantNode : MemberNode
    {
        public override void ToSource(StringBuilder sb)
        {
            sb.Append("const ");
            headToSource(sb);
            if (Value != null)
            {
                sb.Append(" = ");
                Value.ToSource(sb);
            }
            sb.Append(";");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitConstantNode(this, data);
        }
    }

    public class EventNode : MemberNode
    {
        public AccessorNode AddBlock;
        public AccessorNode RemoveBlock;

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("event ");
            headToSource(sb);
            sb.Append(";");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitEventDeclaration(this, data);
        }
    }

    public class PropertyNode : MemberNode
    {
        public AccessorNode Getter;
        public AccessorNode Setter;

        public override void ToSource(StringBuilder sb)
        {
            headToSource(sb);
            sb.Append(" { ");
            if (Getter != null)
            {
                Getter.ToSource(sb);
                sb.Append(" ");
            }
            if (Setter != null)
            {
                Setter.ToSource(sb);
                sb.Append(" ");
            }
            sb.Append("}");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitPropertyDeclaration(this, data);
        }
    }

    /// <summary>"get { ... }" or "set { ... }" (also "add"/"remove"); Kind is the keyword.
    /// StatementBlock is empty when the accessor has no body.</summary>
    public class AccessorNode : BaseNode
    {
        public string Kind;
        public BlockStatement StatementBlock;
        /// <summary>The accessor has no body (abstract, extern, interface or auto-implemented);
        /// the tool writes a field-backed body for it.</summary>
        public bool IsAbstractOrInterface;

        public override void ToSource(StringBuilder sb)
        {
            sb.Append(Kind);
            if (IsAbstractOrInterface)
            {
                sb.Append(";");
            }
            else
            {
                sb.Append(" ");
                StatementBlock.ToSource(sb);
            }
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitAccessorNode(this, data);
        }
    }

    public class MethodNode : MemberNode
    {
        public GenericNode Generic;
        public NodeCollection<ParamDeclNode> Params = new NodeCollection<ParamDeclNode>();
        /// <summary>The body; an expression body is a block with one return or expression
        /// statement. Null for abstract, extern and interface methods.</summary>
        public BlockStatement StatementBlock;
        /// <summary>The body holds "yield return" or "yield break".</summary>
        public bool IsIterator;

        public override void ToSource(StringBuilder sb)
        {
            headToSource(sb);
            if (Generic != null)
            {
                Generic.ToSource(sb);
            }
            sb.Append("(");
            Params.ToSource(sb);
            sb.Append(")");
            if (StatementBlock != null)
            {
                sb.Append(" ");
                StatementBlock.ToSource(sb);
            }
            else
            {
                sb.Append(";");
            }
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitMethodDeclaration(this, data);
        }
    }

    /// <summary>A constructor. Type is the class name (as a type); ThisBaseArgs are the
    /// arguments of ": this(...)" (HasThis) or ": base(...)" (HasBase).</summary>
    public class ConstructorNode : MemberNode
    {
        public NodeCollection<ParamDeclNode> Params = new NodeCollection<ParamDeclNode>();
        public BlockStatement StatementBlock = new BlockStatement();
        public bool HasThis;
        public bool HasBase;
        public NodeCollection<ArgumentNode> ThisBaseArgs = new NodeCollection<ArgumentNode>();
        public bool IsStaticConstructor;

        public override void ToSource(StringBuilder sb)
        {
            modifiersToSource(sb);
            Names.ToSource(sb);
            sb.Append("(");
            Params.ToSource(sb);
            sb.Append(")");
            if (HasThis || HasBase)
            {
                sb.Append(HasThis ? " : this(" : " : base(");
                ThisBaseArgs.ToSource(sb);
                sb.Append(")");
            }
            sb.Append(" ");
            StatementBlock.ToSource(sb);
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitConstructorDeclaration(this, data);
        }
    }

    /// <summary>An indexer "this[...]"; kept so the type's members are complete.</summary>
    public class IndexerNode : MemberNode
    {
        public NodeCollection<ParamDeclNode> Params = new NodeCollection<ParamDeclNode>();
        public AccessorNode Getter;
        public AccessorNode Setter;

        public override void ToSource(StringBuilder sb)
        {
            modifiersToSource(sb);
            Type.ToSource(sb);
            sb.Append(" this[");
            Params.ToSource(sb);
            sb.Append("]");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitIndexerDeclaration(this, data);
        }
    }

    /// <summary>A destructor "~Name() { ... }"; kept so the type's members are complete.</summary>
    public class DestructorNode : MemberNode
    {
        public BlockStatement StatementBlock = new BlockStatement();

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("~");
            Names.ToSource(sb);
            sb.Append("() ");
            StatementBlock.ToSource(sb);
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitDestructorDeclaration(this, data);
        }
    }

    /// <summary>A fixed-size buffer field "fixed Type Name[size];"; kept so the type's members are complete.</summary>
    public class FixedBufferNode : MemberNode
    {
        public ExpressionNode FixedBufferSize;

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("fixed ");
            headToSource(sb);
            sb.Append("[");
            FixedBufferSize.ToSource(sb);
            sb.Append("];");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitFixedBufferDeclaration(this, data);
        }
    }

    /// <summary>An operator or conversion declaration; kept so the type's members are complete.</summary>
    public class OperatorNode : MemberNode
    {
        public string Operator;
        public NodeCollection<ParamDeclNode> Params = new NodeCollection<ParamDeclNode>();
        public BlockStatement StatementBlock;

        public override void ToSource(StringBuilder sb)
        {
            modifiersToSource(sb);
            Type.ToSource(sb);
            sb.Append(" operator ");
            sb.Append(Operator);
            sb.Append("(");
            Params.ToSource(sb);
            sb.Append(")");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitOperatorDeclaration(this, data);
        }
    }

    /// <summary>A parameter (also a lambda parameter or a foreach variable): modifiers, type
    /// (null for an untyped lambda parameter), name and default value.</summary>
    public class ParamDeclNode : BaseNode
    {
        public ParamDeclNode(Token relatedToken) : base(relatedToken)
        {
        }

        public ParameterModifier Modifiers;
        public TypeNode Type;
        public string Name;
        public ExpressionNode DefaultValue;

        public override void ToSource(StringBuilder sb)
        {
            if ((Modifiers & ParameterModifier.This) != 0) sb.Append("this ");
            if ((Modifiers & ParameterModifier.Ref) != 0) sb.Append("ref ");
            if ((Modifiers & ParameterModifier.Out) != 0) sb.Append("out ");
            if ((Modifiers & ParameterModifier.In) != 0) sb.Append("in ");
            if ((Modifiers & ParameterModifier.Params) != 0) sb.Append("params ");
            if (Type != null)
            {
                Type.ToSource(sb);
                sb.Append(" ");
            }
            sb.Append(Name);
            if (DefaultValue != null)
            {
                sb.Append(" = ");
                DefaultValue.ToSource(sb);
            }
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitParameterDeclarationExpression(this, data);
        }
    }
}
