/*
 * Declares the header fields of a parse frame: a 16-bit start marker, a 16-bit message length, a
 * 32-bit time value and a 16-bit subtype id, all visible only inside this assembly.
 */
using modules.data_upload.data_parsing.extreme_data;
using Newtonsoft.Json;

namespace modules.data_upload.data_parsing {
  internal class ParseHeader {
    /// <summary>解析类型头起始帧[0xFA 0xFB]。</summary>
    [streamFill]
    internal ushort _parse_magic;
    /// <summary>报文长度。</summary>
    [streamFill]
    internal ushort _parse_len;
    /// <summary>解析时间。</summary>
    [streamFill]
    internal uint _parse_dt32;
    /// <summary>子类型标识。</summary>
    [streamFill]
    internal ushort _parse_id;
  }
}
