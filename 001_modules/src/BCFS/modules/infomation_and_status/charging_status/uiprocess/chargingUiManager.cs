/*
 * Builds one command list from the static request lists of the four panels and shares it with a
 * singleton list manager. startTask registers or removes that list, and update pulls the responses
 * into it and hands the same list to every panel. setup places the panels in a fixed chain and
 * recolours the headers. onParentSizeChanged resizes them in the same order.
 */
using System;
using System.Windows.Forms;
using System.Linq;

namespace BCFS.modules.infomation_and_status.charging_status.uiprocess {
    /// <summary>
    /// 制御UI管理クラス
    /// </summary>
    internal sealed class chargingUiManager : IDisposable {
        /// <summary>
        /// The identifier is static, so every instance of this class creates its command list with
        /// the same identifier.
        /// </summary>
        private static readonly Guid _guid = Guid.NewGuid();

        // メンバ変数
        private readonly uds_comm.udsCmdList                _cmd_list;
        private readonly uds_comm.udsCmdListManager         _cmd_list_mgr;
        private readonly chargingStatusUi                   _charg_status_ui;
        private readonly chargeBaseTempretureUi             _charge_base_temp_ui;
        private readonly elecLockStatusUi                   _elec_lock_ui;
        private readonly chargeDischargeDiagnosisUi         _cd_diagnosis_ui;
        private readonly Control                            _parent;
        private          bool                               _disposed;

        /// <summary>
        /// 制御UI管理クラスのコンストラクタ
        /// </summary>
        public chargingUiManager(Control parent) {
            _parent = parent;
            _elec_lock_ui           = new elecLockStatusUi();
            _charge_base_temp_ui    = new chargeBaseTempretureUi();
            _charg_status_ui        = new chargingStatusUi();
            _cd_diagnosis_ui        = new chargeDischargeDiagnosisUi();
            _cmd_list_mgr           = uds_comm.udsCmdListManager.getInstance();
            _cmd_list               = new uds_comm.udsCmdList(_guid, "chargingUiManager");
            // The four panels' requests are appended in this order into the single list that
            // startTask registers.
            _cmd_list.addCommandRange(elecLockStatusUi.localCmdList());
            _cmd_list.addCommandRange(chargeBaseTempretureUi.localCmdList());
            _cmd_list.addCommandRange(chargingStatusUi.localCmdList());
            _cmd_list.addCommandRange(chargeDischargeDiagnosisUi.localCmdList());
        }

        /// <summary>
        /// 制御UI管理クラスのデストラクタ
        /// </summary>
        ~chargingUiManager() {
            // The finalizer passes false, so only the flag is set and the panel objects are not
            // disposed on that path.
            Dispose(false);
        }

        /// <summary>
        /// リソース解放
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// リソース解放
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing) {
            // The flag makes a second Dispose call do nothing.
            if( !_disposed ) {
                if( disposing ) {
                    if( _elec_lock_ui != null ) { _elec_lock_ui.Dispose();}
                    if( _charge_base_temp_ui != null ) { _charge_base_temp_ui.Dispose();}
                    if( _charg_status_ui != null ) { _charg_status_ui.Dispose();}
                    if( _cd_diagnosis_ui != null ) { _cd_diagnosis_ui.Dispose();}
                }
                _disposed = true;
            }
        }

        /// <summary>
        /// UIデータ更新
        /// </summary>
        public void update() {
            // Responses are fetched first so that all four panels read results from the same call.
            _cmd_list_mgr.getCommandResponse(_cmd_list);
            _elec_lock_ui.update(_cmd_list);
            _charge_base_temp_ui.update(_cmd_list);
            _charg_status_ui.update(_cmd_list);
            _cd_diagnosis_ui.update(_cmd_list);
        }

        /// <summary>
        /// タスク開始/停止
        /// </summary>
        public void startTask(Boolean bStart) {
            // True adds the shared list to the manager and false removes it.
            if(bStart) { _cmd_list_mgr.addCmdList(_cmd_list); }
            else { _cmd_list_mgr.rmCmdList(_cmd_list); }
        }

        /// <summary>
        /// UIセットアップ
        /// </summary>
        public void setup() {
            // Each panel is given the panel set up before it, and the first gets null, so this
            // order must match the chain.
            _elec_lock_ui.setup(_parent, null);
            _charge_base_temp_ui.setup(_parent, _elec_lock_ui);
            _charg_status_ui.setup(_parent, _charge_base_temp_ui);
            _cd_diagnosis_ui.setup(_parent, _charg_status_ui);
            var clrsCol = models.color_config.AppColorConfig.getInstance();
            if( clrsCol != null ) {
                // IsSubclassOf is false for the exact InfoHeader type, so only controls of derived
                // types get the colours.
                foreach( var ctrlInfHeader in _parent.Controls.ToList(true).Where(ctrl => {
                    return(ctrl.GetType().IsSubclassOf(typeof(ControlLibs.InfoHeader)));
                }).ToList()) {
                    (ctrlInfHeader as ControlLibs.InfoHeader).HighLightBackColor = clrsCol.clrInfoTableHighLight;
                    (ctrlInfHeader as ControlLibs.InfoHeader).FrameColor = clrsCol.clrInfoTableFrame;
                }
            }
        }

        /// <summary>
        /// onParentSizeChangedイベントハンドラ
        /// </summary>
        public void onParentSizeChanged() {
            _elec_lock_ui.updateSize(_parent);
            // This reads the lock table width after its resize, so it must follow updateSize. A
            // width of 400 gives a row-head position of 100.
            _charge_base_temp_ui.rowHeadPos = _elec_lock_ui.tableRect.Width / 4;
            _charge_base_temp_ui.updateSize(_parent);
            _charg_status_ui.updateSize(_parent);
            _cd_diagnosis_ui.updateSize(_parent);
        }
        
    }
}
