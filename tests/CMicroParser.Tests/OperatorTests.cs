using System.IO;
using System.Linq;
using System.Text;
using DDW;
using Xunit;

namespace CMicroParser.Tests
{
    public class OperatorTests
    {
        private static MethodNode parseMethod(string body)
        {
            string source = "class C { void M() { " + body + " } }";
            Lexer lexer = new Lexer(new StringReader(source));
            CompilationUnitNode cu = new Parser("C.cs").Parse(lexer.Lex(), lexer.StringLiterals);
            return cu.DefaultNamespace.Classes[0].Methods[0];
        }

        private static ExpressionNode expression(string statement)
        {
            return ((ExpressionStatement)parseMethod(statement).StatementBlock.Statements[0]).Expression;
        }

        private static string src(BaseNode node)
        {
            StringBuilder sb = new StringBuilder();
            node.ToSource(sb);
            return sb.ToString();
        }

        [Fact]
        public void OperatorsCarryTheTokenIdsTheToolTranslates()
        {
            Assert.Equal(TokenID.Equal, ((BinaryExpression)((AssignmentExpression)expression("b = x == 1;")).RightSide).Op);
            Assert.Equal(TokenID.ColonAssign, ((AssignmentExpression)expression("s ??= t;")).Operator);
            Assert.Equal(TokenID.SignedShiftRight, ((AssignmentExpression)expression("n >>= 2;")).Operator);

            UnaryExpression not = (UnaryExpression)((AssignmentExpression)expression("b = !c;")).RightSide;
            Assert.Equal(TokenID.NotOp, not.Op);
            Assert.Equal(TokenID.Not, not.Op);

            BinaryExpression asExpression = (BinaryExpression)((AssignmentExpression)expression("f = o as Form;")).RightSide;
            Assert.Equal(TokenID._as_, asExpression.Op);
            Assert.IsType<TypeNode>(asExpression.Right);

            BinaryExpression isPattern = (BinaryExpression)((AssignmentExpression)expression("b = o is Form f;")).RightSide;
            Assert.Equal(TokenID._is_, isPattern.Op);
            Assert.Equal("Form", src(isPattern.Right));

            UnaryCastExpression cast = (UnaryCastExpression)((AssignmentExpression)expression("i = (int)d;")).RightSide;
            Assert.Equal("int", src(cast.Type));
            Assert.Equal("(int)d", src(cast));

            Assert.Equal(" + ", " " + BinaryExpression.stringMap[TokenID.Plus] + " ");
        }

        [Fact]
        public void PlusAssignIsAnAppendOnlyForStringsAndNumbers()
        {
            AssignmentExpression append = (AssignmentExpression)expression("s += t;");
            append.Variable.TypeInfo.TypeName = "System.String";
            Assert.True(AssignmentExpression.isAppendExpression(append));

            AssignmentExpression subscribe = (AssignmentExpression)expression("btn.Click += OnClick;");
            subscribe.Variable.TypeInfo.TypeName = "System.EventHandler";
            Assert.False(AssignmentExpression.isAppendExpression(subscribe));
        }

        [Fact]
        public void SugarReadsAsTheFormsTheToolKnows()
        {
            // $"..." is a concatenation, "=> x" a block returning x, "new[] {..}" in a declaration an array creation.
            Assert.Equal("\"Total: \" + (n) + \"!\"", src(((AssignmentExpression)expression("s = $\"Total: {n}!\";")).RightSide));

            Lexer lexer = new Lexer(new StringReader("class C { int Twice(int x) => x * 2; int[] a = { 1, 2 }; string P => \"p\"; }"));
            ClassNode cls = new Parser("C.cs").Parse(lexer.Lex(), lexer.StringLiterals).DefaultNamespace.Classes[0];
            Assert.Equal("x * 2", src(((ReturnStatement)cls.Methods[0].StatementBlock.Statements[0]).ReturnValue));
            ArrayCreationExpression array = (ArrayCreationExpression)cls.Fields[0].Value;
            Assert.Equal("int", src(array.Type));
            Assert.Equal(2, array.Initializer.Expressions.Count);
            Assert.False(cls.Properties[0].Getter.IsAbstractOrInterface);
            Assert.IsType<ReturnStatement>(cls.Properties[0].Getter.StatementBlock.Statements[0]);
            Assert.Equal(new[] { "p" }, lexer.StringLiterals);
        }

        [Fact]
        public void NodesKnowWhereTheyStand()
        {
            MethodNode method = parseMethod("\n  total = 1;");
            AssignmentExpression assignment = (AssignmentExpression)((ExpressionStatement)method.StatementBlock.Statements[0]).Expression;
            Assert.Equal(2, assignment.RelatedToken.Line);
            Assert.Equal(3, assignment.RelatedToken.Col);
        }
    }
}
