/*
 * One cell of a UDTable: a key (shown by ListEx) and the value text the table draws.
 */
namespace ControlLibs
{
    public class KeyValuePairProperty
    {
        public KeyValuePairProperty( )
        {
        }

        public KeyValuePairProperty( string key, string value )
        {
            Key = key;
            Value = value;
        }

        public string Key { get; set; } = string.Empty;

        public string Value { get; set; } = string.Empty;
    }

    /// <summary>
    /// A cell position in a table: row and column, -1 when none.
    /// </summary>
    public struct tableIdx
    {
        public int row;
        public int col;

        public tableIdx( int row, int col )
        {
            this.row = row;
            this.col = col;
        }
    }
}
