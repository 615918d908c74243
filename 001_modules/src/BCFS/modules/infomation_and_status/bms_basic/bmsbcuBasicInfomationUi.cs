/*
 * Shows the main controller's identity as a name/value table with one row per enumId member. One
 * refresh runs through update: the data manager queries the controller over the given command
 * list, a copy of the collected values is read back, each row is filled from it, and the table is
 * redrawn once.
 */
using DORVORIA.Common;
using models.bcu_model;
using models.protocol;
using DORVORIA;
using infomation_and_status.modules;
using modules.mode_and_secure_tool;
using uds_comm;


using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace BCFS.modules.infomation_and_status.bms_basic
{
    internal class bmsbcuBasicInfomationUi : ISUIProcess_EnumBase
    {
        /// <summary>
        /// update writes each value at _list[(Int32)member], so it relies on
        /// list_setup&lt;enumId&gt; creating rows in member order; adding or moving a member
        /// changes the row that value lands in.
        /// </summary>
        private enum enumId
        {
            [Description("BUC_TYPE")]
            bcu_model,
            [Description("FWID")]
            bcu_fwid,
            [Description("BURN_ID")]
            bcu_burnid,
            [Description("HWID")]
            bcu_hwid,
            [Description("HARDWARE_VERSION_NUMBER")]
            bcu_hw_ver,
            [Description("BOM_CODE")]
            bcu_bom_code,
            [Description("SOFTWARE_NUMBER")]
            bcu_sw_commit_id,
            [Description("SOFTWARE_VERSION_NUMBER")]
            bcu_sw_ver,
            [Description("SYSTEM_NAME")]
            bcu_system_name,
            [Description("SYSTEM_SUPPLIER")]
            bcu_vender,
            [Description("MODULE_NAME")]
            bcu_module_name
        }
        private readonly bcuBasicInfomationDataManager _bcu_basic_data_mgr;

        /// <summary>
        /// Exposes the manager's static command list, so callers can get these queries without
        /// creating an instance.
        /// </summary>
        public static List<UDSCommandBase> localCmdList()
        {
            return bcuBasicInfomationDataManager.localCmdList;
        }
        public bmsbcuBasicInfomationUi()
        {
            _bcu_basic_data_mgr = new bcuBasicInfomationDataManager();
        }

        private static readonly ptcHwVersionMap _hw_ver_map;
        /// <summary>
        /// Runs once per process and fetches the hardware-version map from the protocol parser
        /// singleton; every instance shares it for the BOM code lookup.
        /// </summary>
        static bmsbcuBasicInfomationUi()
        {
            protocolParser ptc = protocolParser.getInstance();
            _hw_ver_map = ptc.getHwVerMap();
        }

        public override void setup(Control parent, ISUIProcess_Base prev)
        {
            list_setup<enumId>();

            table_setup(parent:parent, col_head_num:2);

            table_pos_setup(parent, prev);

            _table.Text =  ResourceCulture.GetString("BCU_BASIC_INFORMATION");
        }

        /// <summary>
        /// The commit ID is upper-cased, and the software version row shows only the version parsed
        /// out of the release-info string. The BOM code is looked up in the hardware-version map by
        /// the raw hardware version string.
        /// </summary>
        public void update(udsCmdList cmdList)
        {
            _bcu_basic_data_mgr.update(cmdList);

            bcuBasicInfomationData data = _bcu_basic_data_mgr.getBcuData();

            _list[(Int32)enumId.bcu_fwid].Value = data._fwid.ValueString;
            _list[(Int32)enumId.bcu_burnid].Value = data._burnid.ValueString;
            _list[(Int32)enumId.bcu_hwid].Value = data._hwid.ValueString;
            _list[(Int32)enumId.bcu_hw_ver].Value = data._hw_version.ValueString;
            _list[(Int32)enumId.bcu_sw_commit_id].Value = data._commitid.ValueString.ToUpper();
            _list[(Int32)enumId.bcu_system_name].Value = data._system_name.ValueString;
            _list[(Int32)enumId.bcu_vender].Value = data._vender.ValueString;
            _list[(Int32)enumId.bcu_model].Value = data._bcu_model;
            _list[(Int32)enumId.bcu_module_name].Value = data._module_name.ValueString;
            _list[(Int32)enumId.bcu_sw_ver].Value =
                parseVerFromInfo.getVersionFromSystemInfoString(data._sw_version.ValueString);

            _list[(Int32)enumId.bcu_bom_code].Value = _hw_ver_map.getHwVersionStr(data._hw_version.ValueString);

            table_content_update();
        }
    }
}
