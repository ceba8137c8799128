// Stand-in for the filter language of Outlook's Items.Restrict (Jet syntax), as far as the add-in
// writes it: [Property] op value, ops = <> < > <= >=, joined by AND, OR, NOT and parentheses;
// strings and dates in single quotes, dates as 'MM/dd/yyyy HH:mm' (invariant culture, local time);
// True/False; bare numbers. Properties are read from the item by reflection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>A parsed Restrict filter</summary>
    internal abstract class RestrictFilter
    {
        private static readonly string[] DateFormats = new string[] {
            "MM/dd/yyyy HH:mm", "MM/dd/yyyy HH:mm:ss", "MM/dd/yyyy", "M/d/yyyy H:mm", "M/d/yyyy h:mm tt", "M/d/yyyy"
        };

        internal abstract bool Matches(OutlookItem item);

        /// <summary>Parses a filter; an empty one matches every item. Throws on bad syntax.</summary>
        internal static RestrictFilter Parse(string filter)
        {
            if (filter == null || filter.Trim().Length == 0)
            {
                return new All();
            }
            Parser parser = new Parser(filter);
            RestrictFilter result = parser.ParseOr();
            if (parser.Peek() != null)
            {
                throw Error(filter);
            }
            return result;
        }

        /// <summary>The value of a public property of the item by name (case-insensitive), or throws</summary>
        internal static object GetValue(object item, string name)
        {
            PropertyInfo property = item.GetType().GetProperty(name,
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property == null || property.GetIndexParameters().Length > 0)
            {
                throw new COMException(string.Format("The property \"{0}\" in the condition is not valid.", name), unchecked((int)0x80020009));
            }
            return property.GetValue(item, null);
        }

        private static COMException Error(string filter)
        {
            return new COMException(string.Format("Cannot parse condition. Error at \"{0}\".", filter), unchecked((int)0x80020009));
        }

        #region Nodes

        private class All : RestrictFilter
        {
            internal override bool Matches(OutlookItem item) { return true; }
        }

        private class And : RestrictFilter
        {
            internal RestrictFilter Left, Right;
            internal override bool Matches(OutlookItem item) { return Left.Matches(item) && Right.Matches(item); }
        }

        private class Or : RestrictFilter
        {
            internal RestrictFilter Left, Right;
            internal override bool Matches(OutlookItem item) { return Left.Matches(item) || Right.Matches(item); }
        }

        private class Not : RestrictFilter
        {
            internal RestrictFilter Inner;
            internal override bool Matches(OutlookItem item) { return !Inner.Matches(item); }
        }

        /// <summary>[Property] op value, compared in the property's type</summary>
        private class Comparison : RestrictFilter
        {
            internal string Property, Op;
            internal Token Value;

            internal override bool Matches(OutlookItem item)
            {
                object actual = GetValue(item, Property);
                if (string.Equals(Property, "Categories", StringComparison.OrdinalIgnoreCase) && (Op == "=" || Op == "<>"))
                {
                    // a keywords property: = matches when one of the categories is the value
                    bool found = false;
                    foreach (string category in Convert.ToString(actual).Split(',', ';'))
                    {
                        if (string.Equals(category.Trim(), Value.Text, StringComparison.OrdinalIgnoreCase))
                        {
                            found = true;
                        }
                    }
                    return Op == "=" ? found : !found;
                }
                int c = CompareTo(actual);
                switch (Op)
                {
                    case "=": return c == 0;
                    case "<>": return c != 0;
                    case "<": return c < 0;
                    case ">": return c > 0;
                    case "<=": return c <= 0;
                    default: return c >= 0;
                }
            }

            private int CompareTo(object actual)
            {
                if (actual is DateTime)
                {
                    return ((DateTime)actual).CompareTo(ParseDate(Value.Text));
                }
                if (actual is bool)
                {
                    bool expected;
                    if (Value.Text.Equals("True", StringComparison.OrdinalIgnoreCase) || Value.Text == "-1" || Value.Text == "1")
                    {
                        expected = true;
                    }
                    else if (Value.Text.Equals("False", StringComparison.OrdinalIgnoreCase) || Value.Text == "0")
                    {
                        expected = false;
                    }
                    else
                    {
                        throw Error(Value.Text);
                    }
                    return ((bool)actual).CompareTo(expected);
                }
                if (actual is Enum || actual is int || actual is short || actual is long || actual is double || actual is float)
                {
                    double number = Convert.ToDouble(actual, CultureInfo.InvariantCulture);
                    return number.CompareTo(double.Parse(Value.Text, NumberStyles.Float, CultureInfo.InvariantCulture));
                }
                return string.Compare(Convert.ToString(actual, CultureInfo.InvariantCulture), Value.Text, StringComparison.OrdinalIgnoreCase);
            }

            private static DateTime ParseDate(string text)
            {
                DateTime date;
                if (DateTime.TryParseExact(text, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out date))
                {
                    return date;
                }
                return DateTime.Parse(text, CultureInfo.InvariantCulture);
            }
        }

        #endregion

        #region Parser

        private enum Kind { Property, Op, Open, Close, Word, Quoted }

        private class Token
        {
            internal Kind Kind;
            internal string Text;
        }

        private class Parser
        {
            private readonly string m_filter;
            private readonly List<Token> m_tokens = new List<Token>();
            private int m_pos;

            internal Parser(string filter)
            {
                m_filter = filter;
                int i = 0;
                while (i < filter.Length)
                {
                    char ch = filter[i];
                    if (char.IsWhiteSpace(ch))
                    {
                        i++;
                    }
                    else if (ch == '[')
                    {
                        int end = filter.IndexOf(']', i);
                        if (end < 0)
                        {
                            throw Error(filter);
                        }
                        Add(Kind.Property, filter.Substring(i + 1, end - i - 1).Trim());
                        i = end + 1;
                    }
                    else if (ch == '\'' || ch == '"')
                    {
                        System.Text.StringBuilder text = new System.Text.StringBuilder();
                        i++;
                        while (true)
                        {
                            if (i >= filter.Length)
                            {
                                throw Error(filter);
                            }
                            if (filter[i] == ch)
                            {
                                if (i + 1 < filter.Length && filter[i + 1] == ch)
                                {
                                    text.Append(ch);
                                    i += 2;
                                    continue;
                                }
                                i++;
                                break;
                            }
                            text.Append(filter[i++]);
                        }
                        Add(Kind.Quoted, text.ToString());
                    }
                    else if (ch == '(' || ch == ')')
                    {
                        Add(ch == '(' ? Kind.Open : Kind.Close, ch.ToString());
                        i++;
                    }
                    else if (ch == '<' || ch == '>' || ch == '=')
                    {
                        string op = ch.ToString();
                        if (i + 1 < filter.Length && (filter[i + 1] == '=' || (ch == '<' && filter[i + 1] == '>')))
                        {
                            op += filter[i + 1];
                        }
                        Add(Kind.Op, op);
                        i += op.Length;
                    }
                    else
                    {
                        int start = i;
                        while (i < filter.Length && !char.IsWhiteSpace(filter[i]) && "[]()'\"<>=".IndexOf(filter[i]) < 0)
                        {
                            i++;
                        }
                        Add(Kind.Word, filter.Substring(start, i - start));
                    }
                }
            }

            private void Add(Kind kind, string text)
            {
                m_tokens.Add(new Token { Kind = kind, Text = text });
            }

            internal Token Peek()
            {
                return m_pos < m_tokens.Count ? m_tokens[m_pos] : null;
            }

            private Token Next()
            {
                Token token = Peek();
                if (token == null)
                {
                    throw Error(m_filter);
                }
                m_pos++;
                return token;
            }

            private bool IsWord(string word)
            {
                Token token = Peek();
                return token != null && token.Kind == Kind.Word && token.Text.Equals(word, StringComparison.OrdinalIgnoreCase);
            }

            internal RestrictFilter ParseOr()
            {
                RestrictFilter left = ParseAnd();
                while (IsWord("OR"))
                {
                    m_pos++;
                    left = new Or { Left = left, Right = ParseAnd() };
                }
                return left;
            }

            private RestrictFilter ParseAnd()
            {
                RestrictFilter left = ParseNot();
                while (IsWord("AND"))
                {
                    m_pos++;
                    left = new And { Left = left, Right = ParseNot() };
                }
                return left;
            }

            private RestrictFilter ParseNot()
            {
                if (IsWord("NOT"))
                {
                    m_pos++;
                    return new Not { Inner = ParseNot() };
                }
                Token token = Next();
                if (token.Kind == Kind.Open)
                {
                    RestrictFilter inner = ParseOr();
                    if (Next().Kind != Kind.Close)
                    {
                        throw Error(m_filter);
                    }
                    return inner;
                }
                if (token.Kind != Kind.Property)
                {
                    throw Error(m_filter);
                }
                Token op = Next();
                Token value = Next();
                if (op.Kind != Kind.Op || (value.Kind != Kind.Quoted && value.Kind != Kind.Word))
                {
                    throw Error(m_filter);
                }
                return new Comparison { Property = token.Text, Op = op.Text, Value = value };
            }
        }

        #endregion
    }
}
