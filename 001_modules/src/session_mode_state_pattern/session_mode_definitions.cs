/*
 * Names the data-upload session stages with their status texts, and defines option flags that
 * combine with bitwise OR.
 */
using System;
using System.ComponentModel;

namespace session_mode_state_pattern
{
    public enum dataUploadSessionStateEnum : int
    {
        [Description("READY_TO_UPLOAD")]
        init = 0,
        [Description("READY_TO_UPLOAD")]
        diagsysext_mode = 1,
        [Description("READY_TO_UPLOAD")]
        seed = 2,
        [Description("PERMISSION_VERIFICATION")]
        authentication = 3,
        [Description("UPLOAD")]
        data_upload = 4,
        [Description("UPLOAD_COMPLETION")]
        upload_finish = 5,
        [Description("FAILURE_TO_UPLOAD")]
        upload_fail = 6,
    }

    /// <summary>
    /// none is zero and the others are single bits, so need_validate | need_program_mode gives 3.
    /// </summary>
    [Flags]
    public enum dataUploadSessionStateOption : uint
    {
        none = 0,
        need_validate = 1,
        need_program_mode = 2,
    }
}
