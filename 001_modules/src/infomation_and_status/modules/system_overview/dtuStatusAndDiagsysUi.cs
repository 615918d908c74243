/*
 * Fills the cellular data unit's status table on the system overview. setup prepares the row list
 * and table, and each update call reads the unit's status and diagnostic data from the shared data
 * manager. It then writes one display string per row and redraws the table once. On every update
 * the signal-strength percentage is also passed to each subscriber of onDtuStatusEvent, so other
 * views can follow the signal without reading the table.
 */
using DORVORIA.Common;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using uds_comm;
using models.dtu_config;
namespace infomation_and_status.modules.system_overview
{
    #region S层,逻辑操作

    public class dtuStatusAndDiagsysUi : ISUIProcess_EnumBase
    {
        /// <summary>
        /// Row keys: update indexes _list by each member's integer value, so the declaration order
        /// ties each value to its row, as the R0–RB comments number them.
        /// </summary>
        private enum enumId
        {
            [Description("RUN_STATE")]
            run_state,                            //R0运行状态
            [Description("POWER_SUPPLY_VOLTAGE")]
            power_supply,                         //R1供电电压
            [Description("IMEI")]
            imea,                                 //R2IMEI
            [Description("CCID")]
            ccid,                                 //R3CCID
            [Description("OPERATOR_NAME")]
            vender,                               //R4供应商
            [Description("GSM_NETWORK")]
            gsm_net,                              //R5GSM入网
            [Description("GPRS_NETWORKE")]
            gprs_net,                             //R6GPRS入网
            [Description("LAC")]
            lac,                                  //R7LAC
            [Description("CI")]
            ci,                                   //R8CI
            [Description("SEND_SUCCESS_DATA_PACKAGE_COUNT")]
            send_count,                           //R9发送成功数据包
            [Description("SIGNAL_INTENSITY")]
            idensity,                             //RA信号强度
            [Description("ERROR_RATE")]
            error_rate,                           //RB误码率
        }
        private Control _parent;
        private readonly DtuConfig _dtu_config;
        /// <summary>
        /// Raised from update with a dtuStatusEventArgs whose _intensity_percent holds the
        /// signal-strength percentage string.
        /// </summary>
        public event EventHandler onDtuStatusEvent;
        public class dtuStatusEventArgs : EventArgs
        {
            public string _intensity_percent;
            public dtuStatusEventArgs() : base()
            {
            }
        }
        /// <summary>
        /// Calls each subscribed handler in turn from a snapshot of the invocation list, with this
        /// object as sender; with no subscribers it returns before building any arguments.
        /// </summary>
        protected void dtu_update_notify(string signalIntensity)
        {
            if (onDtuStatusEvent == null)
                return;
            dtuStatusAndDiagsysUi.dtuStatusEventArgs ar = new dtuStatusEventArgs()
            {
                _intensity_percent = signalIntensity
            };
            Delegate[] eventdelegateList = onDtuStatusEvent.GetInvocationList();
            foreach (Delegate handler in eventdelegateList)
            {
                ((EventHandler)handler)(this, ar);
            }
        }
        /// <summary>
        /// Unsubscribes every handler one by one from a copy of the invocation list, so removing
        /// entries does not disturb the loop; the finalizer calls it.
        /// </summary>
        protected void remove_all_dtu_update_event_handler()
        {
            if (onDtuStatusEvent == null)
                return;
            Delegate[] delegateList = onDtuStatusEvent.GetInvocationList();
            if (delegateList.Length == 0)
                return;
            foreach (Delegate handler in delegateList)
            {
                onDtuStatusEvent -= handler as EventHandler;
            }
        }
        public dtuStatusAndDiagsysUi() : base()
        {
            _dtu_config = DtuConfig.getInstance();
        }
        ~dtuStatusAndDiagsysUi()
        {
            remove_all_dtu_update_event_handler();
        }
        public override void setup(Control parent, ISUIProcess_Base prev)
        {
            list_setup<enumId>();

            _parent = parent;
            // Margins are assigned before table_setup so the table is built with them.
            _margin_left = 20;
            _margin_right = 45;
            table_setup(parent, 4);

            this._table.Text = ResourceCulture.GetString("DTU_STATE_DATA");
            // Keeps the table's current top margin, takes the left one from _margin_left and sets
            // the bottom to 20.
            this._table.Margin = new Padding(_margin_left, this._table.Margin.Top, this._table.Margin.Right, 20);
        }
        public void update(systemOverViewDataManager dataMgr)
        {
            udsDTUStatusData dtuStatus = dataMgr.getDtuStatusData();
            dtuDiagsysData diag = dataMgr.getDtuDiagsysData();
            udsByte run = dtuStatus.getRunState();
            udsByte vender = dtuStatus.getVender();

            // When the run state or vendor byte is not available, 0xff is passed in place of a
            // value so the config lookup still gets a byte; the key it returns is then localised.
            _list[(int)enumId.run_state].Value = ResourceCulture.GetString(_dtu_config.parseRunStatus(run.isDataNA ? (byte)0xff : run.Value));
            _list[(int)enumId.power_supply].Value = modules.bms_diagsis.uiprocess.util.filterI18n(dtuStatus.getPoweSupply().ValueString);
            _list[(int)enumId.imea].Value = dtuStatus.getIMEI().ValueString;
            _list[(int)enumId.ccid].Value = dtuStatus.getCCID().ValueString;
            _list[(int)enumId.vender].Value = ResourceCulture.GetString(_dtu_config.parseVender(vender.isDataNA ? (byte)0xff : vender.Value));
            _list[(int)enumId.gsm_net].Value = ResourceCulture.GetString(dtuStatus.getGsmRegisterStatus());
            _list[(int)enumId.gprs_net].Value = ResourceCulture.GetString(dtuStatus.getGprsRegisterStatus());
            _list[(int)enumId.lac].Value = dtuStatus.getLAC().ValueString;
            _list[(int)enumId.ci].Value = dtuStatus.getCI().ValueString;
            _list[(int)enumId.send_count].Value = dtuStatus.getSendPackCount().ValueString;

            // Signal strength combines the diagnostic and status readings: with both available,
            // e.g. diagnostic "18" and status "21", the row reads "18/21"; with the diagnostic
            // reading not available only the status reading's string is shown.
            StringBuilder str = new StringBuilder();
            bool has_diag_inten = (diag.intensity != udsByte.InstanceNA().ValueString);
            bool has_data_inten = (dtuStatus.getSignalIntensity() != udsByte.InstanceNA().ValueString);
            if (has_diag_inten)
                str.Append(diag.intensity);
            if (has_diag_inten && has_data_inten)
                str.Append("/" + dtuStatus.getSignalIntensity());
            else
                str.Append(dtuStatus.getSignalIntensity());
            _list[(int)enumId.idensity].Value = str.ToString();
            // Subscribers get the percentage form on every update, whatever the row shows.
            dtu_update_notify(dtuStatus.getSignalIntensityPercent());

            // Error rate is built the same way in the cleared builder, comparing each reading's
            // string against the not-available marker.
            str.Clear();
            bool has_diag_err = (diag.errorRate != udsByte.InstanceNA().ValueString);
            bool has_data_err = (dtuStatus.getErrorRate().ValueString != udsByte.InstanceNA().ValueString);
            if (has_diag_err)
                str.Append(diag.errorRate);
            if (has_diag_err && has_data_err)
                str.Append("/" + dtuStatus.getErrorRate().ValueString);
            else
                str.Append(dtuStatus.getErrorRate().ValueString);
            _list[(int)enumId.error_rate].Value = str.ToString();

            // Redraws the table once after all rows are written.
            table_content_update();
        }
    };
    #endregion
}
