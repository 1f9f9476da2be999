// Stand-in for the literal nodes of the "DDW" C# parser that the translation tool walks
// (BooleanPrimitive, CharPrimitive, IntegralPrimitive, RealPrimitive, DecimalPrimitive,
// StringPrimitive, NullPrimitive, VoidPrimitive). Own code.
using System.Text;

namespace DDW
{
    public abstract class LiteralNode : PrimaryExpression
    {
        protected LiteralNode(Token relatedToken) : base(relatedToken)
        {
        }
    }

    public class BooleanPrimitive : LiteralNode
    {
        public BooleanPrimitive(bool value, Token relatedToken) : base(relatedToken)
        {
            Value = value;
        }

        public bool Value;

        public override void ToSource(StringBuilder sb)
        {
            sb.Append(Value ? "true" : "false");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitBooleanPrimitive(this, data);
        }
    }

    public class CharPrimitive : LiteralNode
    {
        public CharPrimitive(char value, Token relatedToken) : base(relatedToken)
        {
            Value = value;
        }

        public char Value;

        public override void ToSource(StringBuilder sb)
        {
            sb.Append('\'');
            sb.Append(SyntaxText.Escape(Value.ToString(), '\''));
            sb.Append('\'');
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitCharPrimitive(this, data);
        }
    }

    /// <summary>An integer literal; Value is the number as its C# type (int, long, uint, ...).</summary>
    public class IntegralPrimitive : LiteralNode
    {
        public IntegralPrimitive(object value, string text, Token relatedToken) : base(relatedToken)
        {
            Value = value;
            Text = text;
        }

        public object Value;
        /// <summary>The literal as written, e.g. "0x10" or "5L".</summary>
        public string Text;

        public override void ToSource(StringBuilder sb)
        {
            sb.Append(Text ?? SyntaxText.Number(Value));
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitIntegralPrimitive(this, data);
        }
    }

    /// <summary>A float or double literal.</summary>
    public class RealPrimitive : LiteralNode
    {
        public RealPrimitive(double value, string text, Token relatedToken) : base(relatedToken)
        {
            Value = value;
            Text = text;
        }

        public double Value;
        public string Text;

        public override void ToSource(StringBuilder sb)
        {
            sb.Append(Text ?? SyntaxText.Number(Value));
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitRealPrimitive(this, data);
        }
    }

    /// <summary>A literal with the "m" suffix.</summary>
    public class DecimalPrimitive : LiteralNode
    {
        public DecimalPrimitive(decimal value, string text, Token relatedToken) : base(relatedToken)
        {
            Value = value;
            Text = text;
        }

        public decimal Value;
        public string Text;

        public override void ToSource(StringBuilder sb)
        {
            sb.Append(Text ?? SyntaxText.Number(Value) + "m");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitDecimalPrimitive(this, data);
        }
    }

    /// <summary>A string literal; Value is the string's content, escapes resolved.</summary>
    public class StringPrimitive : LiteralNode
    {
        public StringPrimitive(string value, Token relatedToken) : base(relatedToken)
        {
            Value = value;
        }

        public string Value;
        /// <summary>Written as a verbatim @"..." string.</summary>
        public bool IsVerbatim;

        public override void ToSource(StringBuilder sb)
        {
            if (IsVerbatim)
            {
                sb.Append("@\"");
                sb.Append(Value.Replace("\"", "\"\""));
                sb.Append('"');
            }
            else
            {
                sb.Append('"');
                sb.Append(SyntaxText.Escape(Value, '"'));
                sb.Append('"');
            }
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitStringPrimitive(this, data);
        }
    }

    public class NullPrimitive : LiteralNode
    {
        public NullPrimitive(Token relatedToken) : base(relatedToken)
        {
        }

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("null");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitNullPrimitive(this, data);
        }
    }

    /// <summary>The "void" of a method's return type.</summary>
    public class VoidPrimitive : LiteralNode
    {
        public VoidPrimitive(Token relatedToken) : base(relatedToken)
        {
        }

        public override void ToSource(StringBuilder sb)
        {
            sb.Append("void");
        }

        public override object AcceptVisitor(AbstractVisitor visitor, object data)
        {
            return visitor.VisitVoidPrimitive(this, data);
        }
    }
}
