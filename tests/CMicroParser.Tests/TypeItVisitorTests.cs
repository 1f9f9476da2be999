/*
 * Parses the source text of a small class with the tool's lexer and parser, runs the
 * type-resolution visitor over the tree, and checks the types it attached to a field, the method,
 * a local, a foreach collection and a property access. The visitor is given the assembly holding
 * the compiled Counter, so the compiled class and the CounterSource text have to stay the same. If
 * one changes without the other, lookups miss or the statement indexes the test uses drift. The
 * last three statements are only checked to survive parsing, by printing them back to text.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DDW;
using Ice.Norvetra.TranslationTool;
using Xunit;

namespace CMicroParser.Tests.Sample
{
    // Compiled here so that the tool's type resolution finds it by reflection; CounterSource
    // below is the same class as text.
    public class Counter
    {
        /// <summary>
        /// Read as Fields[0]: it is expected typed System.Int32 and marked as a class member, so it
        /// must stay the first field.
        /// </summary>
        private int count;
        private List<string> names = new List<string>();

        /// <summary>
        /// The test reads these statements by index: declaration 0, foreach 1, for 2, switch 3,
        /// lambda 4, query 5, collection initializer 6. Inserting a statement shifts every index
        /// after it.
        /// </summary>
        public string Describe()
        {
            string text = "";
            foreach (string name in names)
            {
                if (name.Length > count)
                {
                    text += name;
                }
            }
            for (int i = 0; i < count; i++)
            {
                text += i;
            }
            switch (count)
            {
                case 1:
                    text += "one";
                    break;
            }
            var longNames = names.Where(n => n.Length > 3);
            var query = from n in names where n.Length > 1 select n;
            var copy = new List<string> { text };
            return text;
        }
    }
}

namespace CMicroParser.Tests
{
    public class TypeItVisitorTests
    {
        /// <summary>
        /// The doubled quotes are the verbatim-string escape for one quote, so the parsed text
        /// holds the same empty string and "one" literal as the compiled class.
        /// </summary>
        private const string CounterSource = @"using System.Collections.Generic;
using System.Linq;

namespace CMicroParser.Tests.Sample
{
    public class Counter
    {
        private int count;
        private List<string> names = new List<string>();

        public string Describe()
        {
            string text = """";
            foreach (string name in names)
            {
                if (name.Length > count)
                {
                    text += name;
                }
            }
            for (int i = 0; i < count; i++)
            {
                text += i;
            }
            switch (count)
            {
                case 1:
                    text += ""one"";
                    break;
            }
            var longNames = names.Where(n => n.Length > 3);
            var query = from n in names where n.Length > 1 select n;
            var copy = new List<string> { text };
            return text;
        }
    }
}
";

        [Fact]
        public void TheToolsTypeResolutionTypesTheParsedNodes()
        {
            Lexer lexer = new Lexer(new StringReader(CounterSource));
            CompilationUnitNode cu = new Parser("Counter.cs").Parse(lexer.Lex(), lexer.StringLiterals);

            cu.AcceptVisitor(new TypeItVisitor(typeof(Sample.Counter).Assembly), null);

            ClassNode counter = cu.Namespaces[0].Classes[0];
            Assert.Equal("System.Int32", counter.Fields[0].Names[0].TypeInfo.TypeName);
            Assert.True(counter.Fields[0].Names[0].TypeInfo.IsClassMember);

            MethodNode describe = counter.Methods[0];
            Assert.Equal("System.String", describe.TypeInfo.TypeName);
            Assert.Equal("System.String", describe.StatementBlock.Statements[0].TypeInfo.TypeName);

            ForEachStatement loop = (ForEachStatement)describe.StatementBlock.Statements[1];
            // Generic types come back under the runtime's arity name, List`1, with the element
            // type in GenericType1.
            Assert.Equal("System.Collections.Generic.List`1", loop.Collection.TypeInfo.TypeName);
            Assert.Equal("System.String", loop.Collection.TypeInfo.GenericType1.TypeName);

            IfStatement test = (IfStatement)loop.Statements.Statements[0];
            // The if test name.Length > count parses as a BinaryExpression whose left side is the
            // member access name.Length.
            MemberAccessExpression length = (MemberAccessExpression)((BinaryExpression)test.Test).Left;
            Assert.Equal("System.String", length.Left.TypeInfo.TypeName);
            Assert.Equal("System.Int32", length.TypeInfo.TypeName);
            Assert.True(length.TypeInfo.IsProperty);

            Assert.IsType<ForStatement>(describe.StatementBlock.Statements[2]);
            Assert.IsType<SwitchStatement>(describe.StatementBlock.Statements[3]);
            Assert.Contains("=>", source(describe.StatementBlock.Statements[4]));
            Assert.Contains("from n in names", source(describe.StatementBlock.Statements[5]));
            Assert.Contains("new List<string>", source(describe.StatementBlock.Statements[6]));
        }

        /// <summary>
        /// Prints a node back to source, for the statements whose types the test does not check.
        /// </summary>
        private static string source(BaseNode node)
        {
            var sb = new System.Text.StringBuilder();
            node.ToSource(sb);
            return sb.ToString();
        }
    }
}
