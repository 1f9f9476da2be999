// Stand-in for the token model of the "DDW" C# parser that the translation tool calls
// (TokenID, Token, TokenCollection). Own code: the tokens come from Roslyn's lexer.
using System.Collections.Generic;

namespace DDW
{
    /// <summary>
    /// Token kinds. "==" is Equal; "??=" is ColonAssign and ">>=" is SignedShiftRight, as the
    /// tool's assignment translation reads them. The operator of an expression node is one of these; the names ending in
    /// "Op" are the same values under the names the tool's unary-operator map uses.
    /// </summary>
    public enum TokenID
    {
        Invalid,
        Identifier,
        StringLiteral,
        CharLiteral,
        IntLiteral,
        RealLiteral,
        Keyword,

        Dot,
        MinusGreater,
        ColonColon,

        Plus,
        Minus,
        Times,
        Divide,
        Modulo,
        Mod = Modulo,
        Not,
        Tilde,
        PlusPlus,
        MinusMinus,
        Ampersand,
        Pipe,
        BSlash,
        Hat,
        ShiftLeft,
        ShiftRight,
        DoubleAmpersand,
        DoublePipe,
        Equal,
        NotEqual,
        DoubleEqual,
        LessThan,
        GreaterThan,
        LessOrEqual,
        GreaterOrEqual,
        QuestionQuestion,
        Is,
        _is_ = Is,
        As,
        _as_ = As,
        In,

        Assign,
        ColonAssign,
        PlusAssign,
        MinusAssign,
        StarAssign,
        DivAssign,
        ModAssign,
        AndAssign,
        OrAssign,
        XOrAssign,
        ShiftLeftAssign,
        SignedShiftRight,
        ShiftRightAssign = SignedShiftRight,
        QuestionQuestionAssign = ColonAssign,

        NotOp = Not,
        MinusOp = Minus,
        PlusOp = Plus,
        LnegOp = Tilde,
        PostIncrOp = PlusPlus,
        PreIncrOp = MinusMinus,

        Eof
    }

    /// <summary>One token: its kind, its text and where it starts (1-based line and column).</summary>
    public struct Token
    {
        public TokenID ID;
        public string Data;
        public int Line;
        public int Col;

        public Token(TokenID id, string data, int line, int col)
        {
            ID = id;
            Data = data;
            Line = line;
            Col = col;
        }

        public override string ToString()
        {
            return Data;
        }
    }

    /// <summary>The tokens of one source text; it keeps the text the parser reads.</summary>
    public class TokenCollection : List<Token>
    {
        internal string SourceText;
    }
}
