/*
 * Holds one udsBool per electric lock status ID and turns the cmd_drv and cmd_actual
 * entries into display text. The NA check comes first, so a missing reading shows the value's own
 * text. Otherwise false maps to the localized UNLOCK string and true to LOCK.
 */
using DORVORIA.Common;
using System;
using System.Text;
using uds_comm;

namespace infomation_and_status.modules.charging_status.data
{
    public class elecLockStatus
    {
        public udsBool[] _elec_lock_status;
        /// <summary>
        /// One slot per EnumID member; the enum's integer values serve directly as array indexes,
        /// so they must run from 0 without gaps.
        /// </summary>
        private static readonly int _elec_num = Enum.GetValues(typeof(UDSDIDElecLockStatus.EnumID)).Length;

        public elecLockStatus()
        {
            // Sized to the ID count from a single template value, so every index used by the
            // properties below exists.
            _elec_lock_status = ClassDeepRepeat.Repeat(
                new uds_comm.udsBool(), _elec_num
                );
        }

        /// <summary>
        /// Reads the cmd_drv slot; elecLocked below applies the same three-way choice to
        /// the cmd_actual slot.
        /// </summary>
        public string elecLockedDrv
        {
            get
            {
                if (_elec_lock_status[(int)(UDSDIDElecLockStatus.EnumID.cmd_drv)].isDataNa)
                {
                    return _elec_lock_status[(int)(UDSDIDElecLockStatus.EnumID.cmd_drv)].ToString();
                }
                else if (!(bool)_elec_lock_status[(int)(UDSDIDElecLockStatus.EnumID.cmd_drv)].value)
                {
                    return DORVORIA.Common.ResourceCulture.GetString("UNLOCK");
                }
                else
                {
                    return DORVORIA.Common.ResourceCulture.GetString("LOCK");
                }
            }
        }
        public string elecLocked
        {
            get
            {
                if (_elec_lock_status[(int)(UDSDIDElecLockStatus.EnumID.cmd_actual)].isDataNa)
                {
                    return _elec_lock_status[(int)(UDSDIDElecLockStatus.EnumID.cmd_actual)].ToString();
                }
                else if (!(bool)_elec_lock_status[(int)(UDSDIDElecLockStatus.EnumID.cmd_actual)].value)
                {
                    return DORVORIA.Common.ResourceCulture.GetString("UNLOCK");
                }
                else
                {
                    return DORVORIA.Common.ResourceCulture.GetString("LOCK");
                }
            }
        }
    }
}
