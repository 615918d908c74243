/*
 * S19ToBin - stand-in for the external S19ToBin.exe converter that S19Reader runs from the
 * program's S19ToBin folder: S19ToBin.exe M|S "<file.s19>" writes <file.s19>.json, a JSON array of
 * {"start_addr": <number>, "data": "<hex>"}, one entry per contiguous address block in address
 * order, none longer than 65535 bytes. The data bytes of the S1/S2/S3 records go at their
 * addresses; every record's checksum is checked. Exit code 0 on success, 1 on wrong arguments,
 * 2 on a file that can't be read or isn't a valid S-record file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace S19ToBin
{
    public static class Program
    {
        private const int max_block_size = 65535;

        public static int Main(string[] args)
        {
            if (args.Length != 2 || (args[0] != "M" && args[0] != "S"))
            {
                Console.Error.WriteLine("usage: S19ToBin M|S <file.s19>");
                return 1;
            }

            SortedDictionary<uint, byte> memory;
            try
            {
                memory = read_s19(args[1]);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(args[1] + ": " + ex.Message);
                return 2;
            }

            File.WriteAllText(args[1] + ".json", to_json(memory));
            return 0;
        }

        // the data bytes of every S1/S2/S3 record at their addresses
        private static SortedDictionary<uint, byte> read_s19(string path)
        {
            var memory = new SortedDictionary<uint, byte>();
            int line_no = 0;
            foreach (var raw in File.ReadAllLines(path))
            {
                line_no++;
                var line = raw.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                if (line.Length < 4 || line[0] != 'S' || line.Length % 2 != 0)
                {
                    throw new InvalidDataException("line " + line_no + ": not an S-record");
                }

                var bytes = new byte[(line.Length - 2) / 2];
                for (int i = 0; i < bytes.Length; i++)
                {
                    if (!byte.TryParse(line.Substring(2 + 2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out bytes[i]))
                    {
                        throw new InvalidDataException("line " + line_no + ": not hex");
                    }
                }
                // the count byte covers the address, the data and the checksum
                if (bytes[0] != bytes.Length - 1)
                {
                    throw new InvalidDataException("line " + line_no + ": wrong byte count");
                }
                int sum = 0;
                for (int i = 0; i < bytes.Length - 1; i++)
                {
                    sum += bytes[i];
                }
                if ((byte)~sum != bytes[bytes.Length - 1])
                {
                    throw new InvalidDataException("line " + line_no + ": checksum error");
                }

                int addr_len;
                switch (line[1])
                {
                    case '0': case '1': case '5': case '9': addr_len = 2; break;
                    case '2': case '6': case '8': addr_len = 3; break;
                    case '3': case '7': addr_len = 4; break;
                    default: throw new InvalidDataException("line " + line_no + ": unknown record type S" + line[1]);
                }
                if (bytes.Length < 2 + addr_len)
                {
                    throw new InvalidDataException("line " + line_no + ": record too short");
                }
                if (line[1] < '1' || line[1] > '3')
                {
                    continue;
                }

                uint addr = 0;
                for (int i = 1; i <= addr_len; i++)
                {
                    addr = (addr << 8) | bytes[i];
                }
                for (int i = 1 + addr_len; i < bytes.Length - 1; i++)
                {
                    memory[addr++] = bytes[i];
                }
            }
            return memory;
        }

        // one entry per run of consecutive addresses, split at max_block_size bytes
        private static string to_json(SortedDictionary<uint, byte> memory)
        {
            var json = new StringBuilder("[");
            var data = new StringBuilder();
            uint start = 0, next = 0;
            foreach (var cell in memory)
            {
                if (data.Length > 0 && (cell.Key != next || data.Length == 2 * max_block_size))
                {
                    append_block(json, start, data);
                }
                if (data.Length == 0)
                {
                    start = cell.Key;
                }
                data.Append(cell.Value.ToString("X2"));
                next = cell.Key + 1;
            }
            if (data.Length > 0)
            {
                append_block(json, start, data);
            }
            return json.Append("\n]\n").ToString();
        }

        private static void append_block(StringBuilder json, uint start, StringBuilder data)
        {
            json.Append(json.Length > 1 ? ",\n" : "\n");
            json.Append("  {\"start_addr\": ").Append(start).Append(", \"data\": \"").Append(data).Append("\"}");
            data.Clear();
        }
    }
}
