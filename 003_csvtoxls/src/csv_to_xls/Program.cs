/*
 * Reads command-line arguments and passes them to csvToXls.convert_openxml, whose return value
 * becomes the process exit code. The first two arguments are required paths, an optional third
 * names a header file, and an optional fourth holds a type specification. That specification is
 * split into brace groups. Each group is parsed into a recMemberTypeList holding an optional
 * record name plus member name/type pairs, and groups that yield no pairs are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using csv_to_xls;
using System.Text.RegularExpressions; 

namespace csv_to_xls
{
	class Program
	{
		static void print_help_msg()
		{
			string codeFile = AppDomain.CurrentDomain.FriendlyName;

			Console.WriteLine("Usage: {0} {1} {2}", codeFile, "csvFolderPath", "xlsFilePath");
		}

		static List<recMemberTypeList> parse_type_list_list(string str)
		{
			var pattern = new Regex(@"\{[^\{^\}]+\}");
			// Each match is one brace group with no nested braces, so "{a}{b}" gives two groups.
			// The null results from parse_type_list are filtered out, so the list may be empty but
			// not null.
			var matches = pattern.Matches(str);
			var ret = (
						from Match x in matches
						select parse_type_list(x.Value)
					  ).Where(temp => null != temp)
					  .ToList();

			return ret;
		}

		static recMemberTypeList parse_type_list(string str)
		{
			string rec_name = string.Empty;
			var bracketIdx = str.IndexOf('[');
			// Only a comma before the first '[' ends the name part, so commas inside the member
			// list are not taken for it. For example, "{rec_name: foo, [a:int, b:string]}" gives
			// the prefix "{rec_name: foo" and the name "foo".
			var colonIdx = bracketIdx >= 0 ? str.IndexOf(',', 0, bracketIdx) : str.IndexOf(',');
			if (colonIdx >= 0)
			{
				var rec_name_full = str.Substring(0, colonIdx);
				var name_vals = rec_name_full.Split(new char[] { ':' });
				if ((name_vals.Length >= 2) && name_vals[0].Contains("rec_name"))
				{
					rec_name = name_vals[1].Trim();
				}
			}

			var memberTypesStr = colonIdx >= 0 ? str.Substring(colonIdx, str.Length - colonIdx) : str;
			memberTypesStr = memberTypesStr.Trim();
			var pattern = new Regex(@"\[[^\[^\]]+\]");

			// Only the first bracketed list counts. In the example it is "[a:int, b:string]",
			// which yields the pairs (a, int) and (b, string).
			var matchStr = pattern.Match(memberTypesStr).Value;
			if (matchStr.Length > 2)
			{
				matchStr = matchStr.Substring(1, matchStr.Length - 2);

				var memberTypes = new List<KeyValuePair<string, string>>();

				string[] items = matchStr.Split(new char[] { ',' });
				foreach (var str1 in items)
				{
					var val = str1.Split(new char[] { ':' });
					// Entries without a ':' are skipped, and any text after a second ':' is
					// ignored.
					if (val.Length >= 2)
					{
						memberTypes.Add(new KeyValuePair<string, string>(val[0].Trim(), val[1].Trim()));
					}
				}

				if (memberTypes.Count > 0)
				{
					return new recMemberTypeList(rec_name, memberTypes);
				}
			}

			return null;
		}

        static void Main(string[] args)
        {
            // If either required path is missing, the usage line is printed and the process exits
            // with -2.
            if (null == args || args.Length < 2)
            {
                print_help_msg();
                Environment.Exit(-2);
            }

            var headerFile = (args.Length >= 3) ? args[2] : string.Empty;
            var type_list_list = new List<recMemberTypeList>();
            if (args.Length >= 4)
			{
                type_list_list = parse_type_list_list(args[3]);
            }

            if (null == type_list_list)
			{
                type_list_list = new List<recMemberTypeList>();
			}
             
            var converter = new csvToXls();
            var ret = converter.convert_openxml(args[0], args[1], headerFile, type_list_list);
            Environment.Exit(ret);
        }
    }
}
