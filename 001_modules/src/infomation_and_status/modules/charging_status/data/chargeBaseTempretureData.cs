/*
 * Plain holder for temperature and voltage arrays, both starting empty rather than null.
 */
using DORVORIA.Common;
using uds_comm;

namespace infomation_and_status.modules.charging_status.data
{
    public class chargeBaseTempretureData
    {
        public udsTempreture[] _charg_base_temp_arr = new udsTempreture[0];
        public udsIndVoltage[] _charge_base_vol_arr = new udsIndVoltage[0];
    }
}
