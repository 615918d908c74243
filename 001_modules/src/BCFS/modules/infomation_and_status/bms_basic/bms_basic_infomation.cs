/*
 * Holds identification data for the host unit and for slave units in fields that start as NA until
 * they are assigned. The host record is built fully NA by na_value. A slave record takes its model
 * id and name from a slave profile, while its hardware ID and versions stay NA.
 */
using uds_comm;
using models.slave_model;

namespace BCFS.modules.infomation_and_status.bms_basic
{
    public class bcuBasicInfomationData
    {
        public udsString _fwid;
        public udsString _burnid;
        public udsByteArray _hwid;
        public udsString _commitid;
        public udsString _hw_version;
        public udsString _sw_version;
        public udsString _system_name;
        public udsString _module_name;
        public udsString _vender;
        public string _bcu_model;
        /// <summary>
        /// Every uds field gets its own NA instance, and _bcu_model is set to the NA display
        /// string.
        /// </summary>
        public static bcuBasicInfomationData na_value()
        {
            return new bcuBasicInfomationData()
            {
                _fwid = udsString.InstanceNA(),
                _burnid = udsString.InstanceNA(),
                _hwid = udsByteArray.InstanceNA(),
                _commitid = udsString.InstanceNA(),
                _hw_version = udsString.InstanceNA(),
                _sw_version = udsString.InstanceNA(),
                _system_name = udsString.InstanceNA(),
                _vender = udsString.InstanceNA(),
                _module_name = udsString.InstanceNA(),
                _bcu_model = udsString.InstanceNA().ValueString,
            };
        }
    }
    public class bmuBasicInfomationData
    {
        public int _model_id;
        public string _model_name;
        public udsByteArray _hwid;
        public udsString _hwversion;
        public udsString _swversion;
        public bmuBasicInfomationData()
        {
            _hwid = udsByteArray.InstanceNA();
            _hwversion = udsString.InstanceNA();
            _swversion = udsString.InstanceNA();
        }
        /// <summary>
        /// Returns null for a null profile. Otherwise only the model id and name are copied, and
        /// the constructor leaves the other fields NA.
        /// </summary>
        public static bmuBasicInfomationData createFromProfile(slaveMachineProfile profile)
        {
            if (profile == null) return null;
            return new bmuBasicInfomationData()
            {
                _model_id = profile.modelId,
                _model_name = profile.modelName,
            };
        }
    }
}
