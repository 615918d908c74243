/*
 * Lists the stages of parsing an uploaded data stream, from starting to stopping the parse.
 */
namespace modules.data_upload.data_parsing
{
    public enum dataUploadStreamParsingStateEnum : int
    {
        start_to_parse = 0,
        stream_parse = 1,
        new_stream_parse = 2,
        find_first_valid_record = 3,
        stop_to_parse = 4,
    }
}
