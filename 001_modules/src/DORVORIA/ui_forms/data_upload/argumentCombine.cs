/*
 * Builds one Windows command-line string from raw argument values so that each value parses back
 * unchanged. Backslashes are doubled only where they come before a quote, quotes are escaped, and
 * values holding spaces, tabs or backslashes are wrapped in quotes (Mono splits the string as a
 * shell does, where an unquoted backslash escapes the next character). The params overload
 * escapes each value this way and joins them with single spaces.
 */
namespace DORVORIA.ui_forms.data_upload
{
    using System.Linq;
    using System.Text;

    public static class argumentCombine
    {

        //就是要白痴微軟自己放原始碼來提供的 ArgumentCombine 函式... 微軟你白痴是不是， Process.Start(filename, arguments) 的 "arguments" 參數，
        // 就是需要微軟白痴預期的要轉譯成空白列隔開的字串陣列的自動轉譯器所逆回去的參數。但自動轉譯器轉譯出來的東西要空白隔開...
        // 你就需要額外提供一個方法來讓你的自動轉譯器逆回去吧? 痴呆
        public static string escapeArguments(string argument)
        {
            StringBuilder s = new StringBuilder();
            using (var it = argument.GetEnumerator())
            {
                // Counts the backslashes just copied. Only a run that ends right before a quote,
                // or before the closing quote, needs doubling, so every other character resets the
                // count.
                int backslashCount = 0;

                bool shouldQuote = false;

                while (it.MoveNext())
                {
                    char ch = it.Current;
                    switch (ch)
                    {
                        case '\\':
                            shouldQuote = true;
                            backslashCount++;
                            s.Append('\\');
                            break;
                        case '\t':
                        case ' ':
                            // Whitespace would split the value into two arguments, so the whole
                            // value is wrapped in quotes at the end.
                            shouldQuote = true;
                            s.Append(it.Current);
                            backslashCount = 0;
                            break;
                        case '"':
                            // The run was already copied once, so copying it again doubles it, and
                            // the quote itself is then escaped; for example a\"b becomes a\\\"b.
                            for (int i = 0; i < backslashCount; ++i)
                            {
                                s.Append('\\');
                            }
                            s.Append("\\\"");
                            backslashCount = 0;
                            break;
                        default:
                            backslashCount = 0;
                            s.Append(it.Current);
                            break;
                    }
                }
                if (!shouldQuote && s.Length > 0)
                {
                    return s.ToString();
                }
                else
                {
                    // Wrap the string in quotes and make sure there are no trailing backslashes.
                    s.Insert(0, '\"');
                    // Doubles a trailing backslash run so it does not escape the closing quote;
                    // for example C:\my dir\ becomes "C:\my dir\\".
                    for (int i = 0; i < backslashCount; ++i)
                    {
                        s.Append('\\');
                    }
                    s.Append('\"');
                    return s.ToString();
                }
            }
        }

        public static string escapeArguments(params string[] args)
        {
            var it = args.GetEnumerator();
            StringBuilder s = new StringBuilder();

            string arg;

            // With no arguments the result is an empty string.
            if (!it.MoveNext())
            {
                return string.Empty;
            }

            arg = (string)it.Current;
            s.Append(escapeArguments(arg));


            while (it.MoveNext())
            {
                s.Append(' ');
                arg = (string)it.Current;
                s.Append(escapeArguments(arg));
            }

            return s.ToString();

        }

    }
}
