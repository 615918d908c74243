/*
 * Coordinates the system overview page. It owns the data manager and the six section views
 * (charger, state, relays, configuration, peak values, cellular unit), all drawn into one flow
 * panel; the relay cards sit in a panel of their own that the relay view sizes. The
 * command list built from the data manager's local commands is registered with the shared command
 * manager by startTask(true) and removed by startTask(false). Each update then collects the
 * responses, lets the data manager parse them and has every section redraw from it. setup and
 * resizing act only once the slave model reports an established state.
 */
using DORVORIA;
using DORVORIA.Common;
using models.slave_model;
using System;
using System.Linq;
using System.Windows.Forms;
using uds_comm;
using ControlLibs;

namespace infomation_and_status.modules.system_overview
{
    public class systemOverviewUiManager
    {
        /// <summary>
        /// Static, so every instance uses the same id for its command list.
        /// </summary>
        private static readonly Guid _guid = Guid.NewGuid();
        private readonly chargerStatusAndVcui _charge_and_vc_mgr;
        private readonly systemOverViewDataManager _data_mgr;
        private readonly overViewConfigurationUi _config_ui;
        private readonly overViewSystemStateUi _status_ui;
        private readonly overViewBattPeakInfomationUi _peak_ui;
        private readonly dtuStatusAndDiagsysUi _dtu_ui;
        private readonly overViewRelayUi _relay_ui;
        private readonly FlowLayoutPanel _parent;
        private readonly udsCmdList _cmd_list;
        private readonly udsCmdListManager _cmd_list_mgr;

        public systemOverviewUiManager(FlowLayoutPanel parent)
        {
            _charge_and_vc_mgr = new chargerStatusAndVcui();
            _data_mgr = new systemOverViewDataManager();
            _config_ui = new overViewConfigurationUi();
            _status_ui = new overViewSystemStateUi();
            _peak_ui = new overViewBattPeakInfomationUi();
            _dtu_ui = new dtuStatusAndDiagsysUi();
            _relay_ui = new overViewRelayUi();

            _parent = parent;
            _cmd_list_mgr = udsCmdListManager.getInstance();
            _cmd_list = new udsCmdList(_guid, "systemOverviewUiManager");
            // The list holds the commands the data manager reads from; it is not handed to the
            // shared manager until startTask(true).
            _cmd_list.addCommandRange(systemOverViewDataManager.localCmdList);
        }

        /// <summary>
        /// Subscribes to the cellular unit's event, which is raised on every update with the signal
        /// percentage.
        /// </summary>
        public void addDTUUpdateEventHandler(EventHandler handler)
        {
            _dtu_ui.onDtuStatusEvent += handler;
        }
        public bool setup()
        {
            slaveModelListWithLrMap slaveModel = slaveModelListWithLrMap.getInstance();
            // Without an established slave model no section is built and the caller gets false.
            if (!slaveModel.isAvailableEstablishedState)
            {
                return false;
            }
            _charge_and_vc_mgr.setup(_parent, null);
            _status_ui.setup(_parent, null);
            var relayPanel = new FlowLayoutPanel { Anchor = AnchorStyles.Left | AnchorStyles.Right };
            _relay_ui.setup(relayPanel);
            _parent.Controls.Add(relayPanel);
            _config_ui.setup(_parent, null);
            _peak_ui.setup(_parent, null);
            _dtu_ui.setup(_parent, null);

            models.color_config.AppColorConfig color = models.color_config.AppColorConfig.getInstance();
            if (color != null)
            {
                // Only controls whose type derives from InfoHeader, not InfoHeader itself, get the
                // configured highlight and frame colours.
                var controls = from ctrl in _parent.Controls.ToList(true) where ctrl.GetType().IsSubclassOf(typeof(InfoHeader)) select ctrl;
                foreach (var ctrl in controls.ToList())
                {
                    (ctrl as InfoHeader).HighLightBackColor = color.clrInfoTableHighLight;
                    (ctrl as InfoHeader).FrameColor = color.clrInfoTableFrame;
                }
            }
            return true;
        }
        public bool startTask(bool bStart)
        {
            if (_data_mgr == null)
            {
                return false;
            }

            if (bStart)
            {
                // Adding or removing the list with the shared manager is the whole effect of this
                // call; the return is false only when there is no data manager.
                _cmd_list_mgr.addCmdList(_cmd_list);
            }
            else
            {
                _cmd_list_mgr.rmCmdList(_cmd_list);
            }

            return true;
        }
        public void update()
        {
            // Order matters: responses are copied into the list before the data manager parses
            // them, and the sections read only the parsed data.
            _cmd_list_mgr.getCommandResponse(_cmd_list);
            _data_mgr.update(_cmd_list);
            _charge_and_vc_mgr.update(_data_mgr);
            _config_ui.update(_data_mgr);
            _status_ui.update(_data_mgr);
            _relay_ui.update(_data_mgr);
            _peak_ui.update(_data_mgr);
            _dtu_ui.update(_data_mgr);
        }
        public void onParentSizeChanged()
        {
            // Same guard as setup, so a resize before the sections exist does nothing.
            slaveModelListWithLrMap slaveModel = slaveModelListWithLrMap.getInstance();
            if (!slaveModel.isAvailableEstablishedState)
            {
                return;
            }

            _charge_and_vc_mgr.updateSize(_parent);
            _config_ui.updateSize(_parent);
            _status_ui.updateSize(_parent);
            _peak_ui.updateSize(_parent);
            _dtu_ui.updateSize(_parent);
        }
    }
}
