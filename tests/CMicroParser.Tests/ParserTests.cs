using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DDW;
using DDW.Collections;
using Xunit;

namespace CMicroParser.Tests
{
    public class ParserTests
    {
        private const string Sample = @"using System;
using System.Collections.Generic;
using Grid = Some.Lib.Grid;

namespace Sample.Forms
{
    public class OrderForm : BaseForm
    {
        private int count = 0;
        private List<string> names;
        public string Title { get; set; }

        private void btnOk_Click(object sender, EventArgs e)
        {
            int total = 0;
            if (count > 0 && names != null)
            {
                total += count;
            }
            else
                total = -1;
            for (int i = 0; i < count; i++)
            {
                total = total + i;
            }
            foreach (string name in names)
            {
                Console.WriteLine(name);
            }
            switch (total)
            {
                case 1:
                case 2:
                    total = 3;
                    break;
                default:
                    break;
            }
            var longNames = names.Where(n => n.Length > 3);
            var query = from n in names where n.StartsWith(""A"") select n.ToUpper();
            var label = new Label { Text = ""Total"", Width = 10 };
        }
    }
}
";

        private static CompilationUnitNode parse(string source)
        {
            Lexer lexer = new Lexer(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(source))));
            TokenCollection tokens = lexer.Lex();
            return new Parser("Sample.cs").Parse(tokens, lexer.StringLiterals);
        }

        private static string src(BaseNode node)
        {
            StringBuilder sb = new StringBuilder();
            node.ToSource(sb);
            return sb.ToString();
        }

        /// <summary>Records the kind of every node the base visitor walks, and what is on top of
        /// its ancestor stack when it meets a name.</summary>
        private class RecordingVisitor : AbstractVisitor
        {
            public readonly List<string> Kinds = new List<string>();
            public readonly List<string> IdentifierParents = new List<string>();

            public override object VisitIdentifierExpression(IdentifierExpression n, object data)
            {
                Kinds.Add(n.GetType().Name);
                IdentifierParents.Add(n.Identifier + "<" + stackMap.Peek().GetType().Name);
                return base.VisitIdentifierExpression(n, data);
            }

            public override object VisitIfStatement(IfStatement n, object data)
            {
                Kinds.Add(n.GetType().Name);
                return base.VisitIfStatement(n, data);
            }

            public override object VisitForStatement(ForStatement n, object data)
            {
                Kinds.Add(n.GetType().Name);
                return base.VisitForStatement(n, data);
            }

            public override object VisitForeachStatement(ForEachStatement n, object data)
            {
                Kinds.Add(n.GetType().Name);
                return base.VisitForeachStatement(n, data);
            }

            public override object VisitSwitchStatement(SwitchStatement n, object data)
            {
                Kinds.Add(n.GetType().Name);
                return base.VisitSwitchStatement(n, data);
            }

            public override object VisitLambdaExpression(LambdaExpression n, object data)
            {
                Kinds.Add(n.GetType().Name);
                return base.VisitLambdaExpression(n, data);
            }

            public override object VisitLinqQueryExpression(LinqQueryExpression n, object data)
            {
                Kinds.Add(n.GetType().Name);
                return base.VisitLinqQueryExpression(n, data);
            }

            public override object VisitObjectCreateExpression(ObjectCreationExpression n, object data)
            {
                Kinds.Add(n.GetType().Name);
                return base.VisitObjectCreateExpression(n, data);
            }
        }

        [Fact]
        public void ParsesAClassAndWalksItsMethodBody()
        {
            CompilationUnitNode cu = parse(Sample);

            NamespaceNode ns = cu.Namespaces.Single();
            Assert.Equal("Sample.Forms", src(ns.Name));
            Assert.Equal(new[] { "System", "System.Collections.Generic", "Some.Lib.Grid" },
                cu.DefaultNamespace.UsingDirectives.Select(u => ((TypeNode)u.Target).Identifier.QualifiedIdentifier));
            Assert.Equal("Grid", cu.DefaultNamespace.UsingDirectives[2].AliasName.Identifier);

            ClassNode cls = ns.Classes.Single();
            Assert.Equal("OrderForm", cls.Name.Identifier);
            Assert.Equal("BaseForm", src(cls.BaseClasses[0]));
            Assert.Equal(new[] { "count", "names" }, cls.Fields.Select(f => src(f.Names[0])));
            Assert.Equal("List<string>", src(cls.Fields[1].Type));
            Assert.Equal("List", ((IdentifierExpression)cls.Fields[1].Type.Identifier.Expressions[0]).Identifier);
            Assert.Equal("string", src(cls.Fields[1].Type.Generic.TypeParameters[0].Type));
            PropertyNode title = cls.Properties.Single();
            Assert.True(title.Getter.IsAbstractOrInterface);
            Assert.Equal("set", title.Setter.Kind);

            MethodNode method = cls.Methods.Single();
            Assert.Equal("btnOk_Click", src(method.Names[0]));
            Assert.Equal("void", src(method.Type));
            Assert.Equal(new[] { "sender", "e" }, method.Params.Select(p => p.Name));
            Assert.Equal("EventArgs", ((TypeNode)method.Params[1].Type).GenericIdentifier);

            NodeCollection<StatementNode> body = method.StatementBlock.Statements;
            Assert.Equal(new[] { "LocalDeclarationStatement", "IfStatement", "ForStatement", "ForEachStatement", "SwitchStatement",
                "LocalDeclarationStatement", "LocalDeclarationStatement", "LocalDeclarationStatement" },
                body.Select(s => s.GetType().Name));

            IfStatement ifStatement = (IfStatement)body[1];
            BinaryExpression test = (BinaryExpression)ifStatement.Test;
            Assert.Equal(TokenID.DoubleAmpersand, test.Op);
            Assert.Equal(TokenID.NotEqual, ((BinaryExpression)test.Right).Op);
            Assert.Equal(TokenID.PlusAssign, ((AssignmentExpression)((ExpressionStatement)ifStatement.Statements.Statements[0]).Expression).Operator);
            Assert.False(ifStatement.ElseStatements.HasBraces);
            Assert.Equal("total = -1;", src(ifStatement.ElseStatements.Statements[0]));

            ForStatement forStatement = (ForStatement)body[2];
            Assert.Equal("int i = 0", src(forStatement.Init[0]));
            Assert.Equal("i < count", src(forStatement.Test));
            Assert.IsType<PostIncrementExpression>(forStatement.Inc[0]);

            ForEachStatement foreachStatement = (ForEachStatement)body[3];
            Assert.Equal("name", foreachStatement.Iterator.Name);
            Assert.Equal("string", src(foreachStatement.Iterator.Type));
            Assert.Equal("names", src(foreachStatement.Collection));
            InvocationExpression call = (InvocationExpression)((ExpressionStatement)foreachStatement.Statements.Statements[0]).Expression;
            Assert.Equal("Console.WriteLine", src(call.LeftSide));
            Assert.Equal("name", src(call.ArgumentList[0].Expression));

            SwitchStatement switchStatement = (SwitchStatement)body[4];
            Assert.Equal(2, switchStatement.Cases.Count);
            Assert.Equal(new[] { "1", "2" }, switchStatement.Cases[0].Ranges.Select(src));
            Assert.True(switchStatement.Cases[1].IsDefaultCase);
            Assert.IsType<BreakStatement>(switchStatement.Cases[0].Statements[1]);

            InvocationExpression where = (InvocationExpression)((LocalDeclarationStatement)body[5]).Declarators[0].Initializer;
            LambdaExpression lambda = (LambdaExpression)where.ArgumentList[0].Expression;
            Assert.Equal("n", lambda.Params[0].Name);
            Assert.Equal("n.Length > 3", src(((ExpressionStatement)lambda.RightSide).Expression));

            LocalDeclarationStatement queryDeclaration = (LocalDeclarationStatement)body[6];
            Assert.Equal("var", src(queryDeclaration.Type));
            LinqQueryExpression query = (LinqQueryExpression)queryDeclaration.Declarators[0].Initializer;
            Assert.Equal("n", src(query.FromExpressions[0].Identifier));
            Assert.Equal("names", src(query.FromExpressions[0].Collection));
            Assert.Equal("n.StartsWith(\"A\")", src(query.Where));
            Assert.Equal("n.ToUpper()", src(query.Initializer));

            ObjectCreationExpression creation = (ObjectCreationExpression)((LocalDeclarationStatement)body[7]).Declarators[0].Initializer;
            Assert.Equal("Label", src(creation.Type));
            AssignmentExpression member = (AssignmentExpression)creation.Initializer.Expressions[0];
            Assert.Equal("Text", ((IdentifierExpression)member.Variable).Identifier);
            Assert.Equal("Total", ((StringPrimitive)member.RightSide).Value);

            RecordingVisitor visitor = new RecordingVisitor();
            cu.AcceptVisitor(visitor, null);
            Assert.Equal(new[] { "IfStatement", "ForStatement", "ForEachStatement", "SwitchStatement", "LambdaExpression",
                "LinqQueryExpression", "ObjectCreationExpression" }, visitor.Kinds.Where(k => k != "IdentifierExpression"));
            Assert.Contains("WriteLine<MemberAccessExpression", visitor.IdentifierParents);
            Assert.Contains("Text<AssignmentExpression", visitor.IdentifierParents);
        }
    }
}
