/*
 * Names each stage of burning a firmware image and attaches its status text; init through
 * authentication all carry READY_TO_BURN, so the text alone cannot tell those stages apart.
 */
using System.ComponentModel;

namespace s19_process.burn_state_pattern
{
    public enum s19BurnStatus : int
    {
        [Description("READY_TO_BURN")]
        init = 0,
        [Description("READY_TO_BURN")]
        diagsysextMode = 1,
        [Description("READY_TO_BURN")]
        progMode = 2,
        [Description("READY_TO_BURN")]
        seed = 3,
        [Description("READY_TO_BURN")]
        authentication = 4,
        /// <summary>
        /// From here on each stage has its own status text.
        /// </summary>
        [Description("BURN_PROGRAMMING_DRIVE")]
        burnningFlashProg = 5,
        [Description("ERASING_FLASH")]
        eraseFlash = 6,
        [Description("BURN_PROGRAM")]
        burnningData = 7,
        [Description("RESTART_DEVICE")]
        reset = 8,
        [Description("BURNNING_COMPLETE")]
        burnFinish = 9,
        [Description("BURNNING_FAILED")]
        burnFail = 10,
    }
}
