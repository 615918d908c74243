/*
 * Collects the main controller's identity strings over UDS and keeps them in one record. The
 * static localCmdList holds the same reads as one batch. update sends each read through a caller's
 * command list and stores the parsed results, and getBcuData hands out a copy with the model name
 * refreshed from the current profile.
 */
using models.bcu_model;
using models.slave_model;
using slave_uds;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using uds_comm;

namespace BCFS.modules.infomation_and_status.bms_basic
{
    public class bcuBasicInfomationDataManager
    {
        public bcuBasicInfomationDataManager()
        {
            // Starts from na_value() so that every field has a value before the first update.
            _bcu_basic_data = bcuBasicInfomationData.na_value();

            _bcu_mgr = bcuProfileManager.getInstance();

            slaveUdsDataProcess slave_proc = DORVORIA.Frmmain.GetInstance().getSlaveDataProcess();

            _slave_cmds = slave_proc.getAllSlaveCommands();

            // The model name comes from the controller profile; without a profile it falls back to
            // the udsString NA value.
            bcuProfile profile = bcuProfileManager.getInstance().getProfile();

            if (profile != null)
            {
                _bcu_basic_data._bcu_model = profile.modelName;
            }
            else
            {
                _bcu_basic_data._bcu_model = udsString.InstanceNA().Value;
            }
        }

        /// <summary>
        /// Built once per process and shared by all instances, with a 400 ms timeout on every read.
        /// The last two entries wrap controller DID commands in UDSQueryBMUData, for the slave
        /// software version and hardware ID.
        /// </summary>
        public static List<UDSCommandBase> localCmdList
        {
            get;
            private set;
        }
        static bcuBasicInfomationDataManager()
        {
            localCmdList = new List<UDSCommandBase>
            {

                new UDSDIDBCUFWIDString {TimeOutMs = 400},      //FWID 固件ID
                new UDSDIDBCUBurnIDString {TimeOutMs = 400},    //BURNID 烧录ID
                new UDSDIDBCUHWIDString {TimeOutMs = 400},      //HW_ID 硬件ID
                new UDSDIDBCUCommitIDString {TimeOutMs = 400},   //软件commitID
                new UDSDIDBCUHWVersionString{TimeOutMs = 400},  //SystemInfo字符串查询（硬件版本）
                        new UDSDIDBCUReleaseInfoString{TimeOutMs = 400},//SystemInfo字符串查询（软件版本）
                new UDSDIDBCUSystemNameString {TimeOutMs = 400}, // systemInfo字符串查询（系统名称）
                new UDSDIDBCUModuleNameString {TimeOutMs = 400}, // systemInfo字符串查询（器件名称）
                        new UDSDIDBCUVenderString {TimeOutMs = 400},       //systemInfo字符串查询（器件供应商）
                        new UDSQueryBMUData(new UDSDIDBCUSWVersionString()){TimeOutMs = 400},
                new UDSQueryBMUData(new UDSDIDBCUHWIDString()){TimeOutMs = 400},
            };
        }

        /// <summary>
        /// Copies the stored record rather than returning it, and sets the model name from the
        /// profile at call time, so a profile loaded after construction still shows. If there is no
        /// profile at call time, the name set in the constructor stays.
        /// </summary>
        public bcuBasicInfomationData getBcuData()
        {
            bcuProfile profile = _bcu_mgr.getProfile();

            bcuBasicInfomationData bcu = _bcu_basic_data.Copy();

            if (profile != null)
            {
                bcu._bcu_model = profile.modelName;
            }

            return bcu;
        }

        /// <summary>
        /// Each field gets a fresh command object of the same type, with the same 400 ms timeout,
        /// as its localCmdList entry. getCommandResponse fills that object from cmdList, and its
        /// getter yields the udsString stored in the matching field. All nine reads run on every
        /// call, in a fixed order, and each one overwrites its field.
        /// </summary>
        public void update(udsCmdList cmdList)
        {
            UDSDIDBCUFWIDString fwid_cmd = new UDSDIDBCUFWIDString { TimeOutMs = 400 };
            cmdList.getCommandResponse(fwid_cmd);
            _bcu_basic_data._fwid = fwid_cmd.getFwidString();

            UDSDIDBCUBurnIDString burnid_cmd = new UDSDIDBCUBurnIDString() { TimeOutMs = 400 };
            cmdList.getCommandResponse(burnid_cmd);
            _bcu_basic_data._burnid = burnid_cmd.getBurnidString();

            UDSDIDBCUHWIDString hwid_cmd = new UDSDIDBCUHWIDString { TimeOutMs = 400 };
            cmdList.getCommandResponse(hwid_cmd);
            _bcu_basic_data._hwid = hwid_cmd.getHwidString();

            UDSDIDBCUCommitIDString swid_cmd = new UDSDIDBCUCommitIDString { TimeOutMs = 400 };
            cmdList.getCommandResponse(swid_cmd);
            _bcu_basic_data._commitid = swid_cmd.getCommitIDString();

            UDSDIDBCUHWVersionString hw_ver_cmd = new UDSDIDBCUHWVersionString { TimeOutMs = 400 };
            cmdList.getCommandResponse(hw_ver_cmd);
            _bcu_basic_data._hw_version = hw_ver_cmd.getHWVersionString();

            UDSDIDBCUReleaseInfoString sw_ver_cmd = new UDSDIDBCUReleaseInfoString { TimeOutMs = 400 };
            cmdList.getCommandResponse(sw_ver_cmd);
            _bcu_basic_data._sw_version = sw_ver_cmd.getReaseInfoString();

            // Logs the raw release-info string, which is the string the controller table parses
            // its software version from.
            Trace.WriteLine(String.Format("release info: {0}", _bcu_basic_data._sw_version.ValueString));

            UDSDIDBCUSystemNameString sysname_cmd = new UDSDIDBCUSystemNameString { TimeOutMs = 400 };
            cmdList.getCommandResponse(sysname_cmd);
            _bcu_basic_data._system_name = sysname_cmd.getSystemNameString();

            UDSDIDBCUModuleNameString modname_cmd = new UDSDIDBCUModuleNameString { TimeOutMs = 400 };
            cmdList.getCommandResponse(modname_cmd);
            _bcu_basic_data._module_name = modname_cmd.getModuleNameString();

            UDSDIDBCUVenderString vender_cmd = new UDSDIDBCUVenderString { TimeOutMs = 400 };
            cmdList.getCommandResponse(vender_cmd);
            _bcu_basic_data._vender = vender_cmd.getVenderString();
        }

        /// <summary>
        /// Latest values, written by the constructor and by update, and handed out only as copies.
        /// </summary>
        protected bcuBasicInfomationData _bcu_basic_data;

        private readonly bcuProfileManager _bcu_mgr;

        private readonly List<Byte[]> _slave_cmds;
    }
}
