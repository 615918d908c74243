using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace Unosquare.Utils {
    public static class csvReader {
        // This is the quotation symbol
        const char doubleQuote = '\"';

        // This is the default field separator 
        const char comma = ',';

        public static readonly Encoding Windows1252Encoding = Encoding.GetEncoding(1252);

        public class csvRecordList: List<csvRecord> { }

        public class csvRecord : List<string> {
            public override string ToString() {
                return string.Join(",", this.Select(s => string.Format("\"{0}\"", s.Replace("\"", "\"\""))).ToArray());
            }
        }

        public static csvRecordList parse(string csvString) {
            csvRecordList result = new csvRecordList();

            // get all the csv file lines as string array
            string[] lines = csvString.Split(new String[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);

            // parse each line and add it to results
            result.AddRange((from line in lines where !string.IsNullOrWhiteSpace(line) select parseLine(line.Trim())));

            return result;
        }

        public static csvRecordList Read(string path) {
            return Read(path, Encoding.UTF8);
        }

        public static csvRecord readLine(StreamReader reader) {
            string str = reader.ReadLine();
            return str == null ? null : parseLine(str);
        }

        public static csvRecordList Read(string path, Encoding encoding) {
            var lines = File.ReadAllLines(path, encoding);
            csvRecordList result = new csvRecordList();
            for (int i = 0; i < lines.Length; i++) {
                // a quoted field still open at the line's end goes on in the next line
                string line = lines[i];
                while (line.Count(c => c == doubleQuote) % 2 == 1 && i + 1 < lines.Length) { line += "\n" + lines[++i]; }
                result.Add(parseLine(line));
            }
            return result;
        }

        // a state machine as enum
        private enum readState {
            waiting_for_new_field,
            pushing_normal,
            pushing_quoted
        }

        public static csvRecord parseLine(String line) {
            csvRecord record = new csvRecord();

            StringBuilder bld = new StringBuilder(1024);

            readState state = readState.waiting_for_new_field;

            for(int i = 0; i < line.Length; i++) {

                char ch = line[i];
                char? nextChar = i < line.Length - 1 ? (char?)line[i + 1] : null;

                switch(state) {
                    case readState.waiting_for_new_field:
                        //read init
                        bld.Clear();

                        switch(ch) {
                            // starting a new quoted field ( and ignore )
                            case doubleQuote: state = readState.pushing_quoted; continue;

                            // starting a new field due to immediate termination ( and ignore )
                            case comma: record.Add(bld.ToString()); state = readState.waiting_for_new_field; continue;
                            default: bld.Append(ch); state = readState.pushing_normal; continue; // else -> its part of a field
                        }

                    case readState.pushing_normal:
                        // this should be a normal field

                        if(ch == comma) {
                            // comma ends this
                            state = readState.waiting_for_new_field;

                            // save our string
                            record.Add(bld.ToString().Trim());
                            bld.Clear();
                            continue;
                        }

                        // escaping -> add next and skip
                        if(ch == doubleQuote && nextChar == doubleQuote) { bld.Append(ch); i++; continue; }

                        // then push on like others
                        bld.Append(ch);
                        continue;

                    case readState.pushing_quoted:
                        if(ch == doubleQuote && nextChar != doubleQuote) { state = readState.pushing_normal; continue; } // end of quoted string
                        if(ch == doubleQuote && nextChar == doubleQuote) { bld.Append(ch); i++; continue; } // escaping again
                        bld.Append(ch); // just push on
                        continue;
                }
            } // for each char

            // anything left at the end seems good
            record.Add(bld.ToString().Trim());

            return record;
        }
    }
}
