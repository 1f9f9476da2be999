// Stand-in for the "DDW" C# parser's lexer and parser entry points that the translation tool
// calls (new Lexer(reader).Lex(), StringLiterals, new Parser(file).Parse(tokens, literals)).
// Own code: Roslyn's C# lexer and parser do the work.
using System.Collections.Generic;
using System.IO;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using CMicroParser;

namespace DDW
{
    public class Lexer
    {
        private readonly TextReader reader;
        private readonly List<string> stringLiterals = new List<string>();

        public Lexer(TextReader reader)
        {
            this.reader = reader;
        }

        /// <summary>The values of the string literals met by Lex, in source order.</summary>
        public List<string> StringLiterals
        {
            get { return stringLiterals; }
        }

        public TokenCollection Lex()
        {
            string text = reader.ReadToEnd();
            TokenCollection tokens = new TokenCollection();
            tokens.SourceText = text;
            foreach (SyntaxToken t in SyntaxFactory.ParseTokens(text))
            {
                if (t.IsKind(SyntaxKind.EndOfFileToken))
                {
                    break;
                }
                Token token = SyntaxConverter.TokenOf(t);
                if (token.ID == TokenID.StringLiteral)
                {
                    stringLiterals.Add(t.ValueText);
                }
                tokens.Add(token);
            }
            return tokens;
        }
    }

    public class Parser
    {
        private readonly string fileName;

        public Parser(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// Builds the compilation unit of the text the tokens were lexed from. Syntax errors do not
        /// stop it: whatever Roslyn recovers is turned into nodes.
        /// </summary>
        public CompilationUnitNode Parse(TokenCollection tokens, List<string> strings)
        {
            SyntaxTree tree = CSharpSyntaxTree.ParseText(tokens.SourceText ?? string.Empty,
                new CSharpParseOptions(LanguageVersion.Latest), fileName ?? string.Empty);
            return new SyntaxConverter().Convert((Microsoft.CodeAnalysis.CSharp.Syntax.CompilationUnitSyntax)tree.GetRoot());
        }
    }
}
