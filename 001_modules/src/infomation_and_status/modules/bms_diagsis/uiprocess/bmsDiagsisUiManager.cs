/*
 * Drives a diagnostics screen made of stacked table panels for one host unit and its slave units.
 * The constructor creates every panel and data manager and gathers their device commands into one
 * command list. setup() lays the panels out in a chain, where each panel is placed after the one
 * passed to it, and sizes the per-slave panels from counts the data managers report. startTask
 * registers or removes the command list with the shared command manager. updateUiData then reads
 * the responses into every panel, and onParentSizeChanged re-lays them out. Dispose stops polling
 * before it disposes the panels.
 */
using BCFS.modules.infomation_and_status.bms_basic;
using ControlLibs;
using infomation_and_status.modules.bms_diagsis.data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using uds_comm;

namespace infomation_and_status.modules.bms_diagsis.uiprocess
{
    /// <summary>
    /// 診断調査データ画面管理クラス。
    /// </summary>
    public sealed class bmsDiagsisUiManager : IDisposable
    {
        #region UI解放条件。
        /// <summary>
        /// Holds the commands of every panel and data manager; the shared manager polls it only
        /// while startTask(true) has registered it.
        /// </summary>
        private readonly udsCmdList _cmd_list;
        private readonly udsCmdListManager _cmd_list_mgr;

        bmsbcuBasicInfomationUi _basic_bcu_info_ui;
        bmsbmuBasicInfomationUi _basic_bmu_info_ui;
        bmuBasicInfomationDataManager _bmu_basic_data_mgr;

        bmsDiagsisUiInsResistance _diagsys_ins_resistance_ui;
        bmsDiagsisUiAwakeSignals _diagsys_awake_signal_ui;
        bmsDiagsisUiHostOnboardVol _diagsys_host_onboard_vol_ui;
        bmsDiagsisUiHostOnboardTmp _diagsys_host_onboard_tmp_ui;

        bmsDiagsisUiHv _hv_status_ui;
        bmsDiagsisUiHall _hall_status_ui;
        bmsDiagsisUiShunt _shunt_status_ui;
        bmsDiagsisUiHssBcu _bcu_hss_status_ui;
        /// <summary>
        /// Holds one slave switch panel per slave, in slave order, filled by hlss_ui_setup, so
        /// update_hlss_ui can index it by slave id.
        /// </summary>
        List<bmsDiagsisUiHssBmu> _bmu_hss_status_ui_list;
        bmsDiagsisUiBcuAidi _bcu_aidi_status_ui;
        /// <summary>
        /// Holds only the slaves that have at least one AI or DI input, so it can be shorter than
        /// the slave count.
        /// </summary>
        List<bmsDiagsisUiBmuAidi> _bmu_aidi_status_ui_list;
        bmsDiagsisUiBmuVolTmp _bmu_voltmp_ui;

        bmsHssDataManager _hlss_data_mgr;
        bmsdiaiDataManager _aidi_data_mgr;
        #endregion

        #region 親パネル。
        private readonly Control _parent;
        #endregion
        #region 解放制御変数群。
        private bool _disposed;
        #endregion
        //==============================================================
        #region public:
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent"></param>
        public bmsDiagsisUiManager(Control parent)
        {
            _parent = parent;
            _bmu_basic_data_mgr = new bmuBasicInfomationDataManager();
            _basic_bcu_info_ui = new bmsbcuBasicInfomationUi();
            _basic_bmu_info_ui = new bmsbmuBasicInfomationUi();

            _hlss_data_mgr = new data.bmsHssDataManager();
            _aidi_data_mgr = new data.bmsdiaiDataManager();

            _diagsys_ins_resistance_ui = new bmsDiagsisUiInsResistance();
            _diagsys_awake_signal_ui = new bmsDiagsisUiAwakeSignals();
            _diagsys_host_onboard_vol_ui = new bmsDiagsisUiHostOnboardVol();
            _diagsys_host_onboard_tmp_ui = new bmsDiagsisUiHostOnboardTmp();

            _hv_status_ui = new bmsDiagsisUiHv();
            _hall_status_ui = new bmsDiagsisUiHall();
            _shunt_status_ui = new bmsDiagsisUiShunt();

            _bcu_hss_status_ui = new bmsDiagsisUiHssBcu();
            _bmu_hss_status_ui_list = new List<bmsDiagsisUiHssBmu>();

            _bcu_aidi_status_ui = new bmsDiagsisUiBcuAidi();
            _bmu_aidi_status_ui_list = new List<bmsDiagsisUiBmuAidi>();

            _bmu_voltmp_ui = new bmsDiagsisUiBmuVolTmp();

            _cmd_list_mgr = udsCmdListManager.getInstance();
            // _guid is static, so every manager instance builds its list with the same id.
            _cmd_list = new udsCmdList(_guid, "bmsDiagsisUiManager");

            _cmd_list.addCommandRange(bmsbcuBasicInfomationUi.localCmdList());
            _cmd_list.addCommandRange(_diagsys_ins_resistance_ui.localCmdList());
            _cmd_list.addCommandRange(_diagsys_awake_signal_ui.localCmdList());
            _cmd_list.addCommandRange(_shunt_status_ui.localCmdList());
            _cmd_list.addCommandRange(_diagsys_host_onboard_vol_ui.localCmdList());
            _cmd_list.addCommandRange(_diagsys_host_onboard_tmp_ui.localCmdList());
            _cmd_list.addCommandRange(_hall_status_ui.localCmdList());
            _cmd_list.addCommandRange(_hv_status_ui.localCmdList());
            _cmd_list.addCommandRange(bmsHssDataManager.localCmdList);
            _cmd_list.addCommandRange(bmsdiaiDataManager.localCmdList);
        }

        /// <summary>
        /// デストラクタ。
        /// </summary>
        ~bmsDiagsisUiManager()
        {
            // The finalizer passes false, so it only marks the object disposed and never touches
            // the panels, which may already be finalized.
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            // デストラクタの呼出しを抑制
            GC.SuppressFinalize(this);
        }

        //--------------------------------------------------------------
        private void Dispose(bool disposing)
        {
            if (! _disposed)
            {
                if (disposing)
                {
                    // マネージ リソースを解放する
                    startTask(false);

                    _basic_bcu_info_ui.Dispose();
                    _basic_bmu_info_ui.Dispose();

                    _diagsys_ins_resistance_ui.Dispose();
                    _diagsys_awake_signal_ui.Dispose();
                    _diagsys_host_onboard_vol_ui.Dispose();
                    _diagsys_host_onboard_tmp_ui.Dispose();

                    _hv_status_ui.Dispose();
                    _hall_status_ui.Dispose();
                    _shunt_status_ui.Dispose();

                    _bcu_hss_status_ui.Dispose();
                    foreach (var v in _bmu_hss_status_ui_list)
                    {
                        v.Dispose();
                    }

                    _bcu_aidi_status_ui.Dispose();
                    foreach (var v in _bmu_aidi_status_ui_list)
                    {
                        v.Dispose();
                    }

                    _bmu_voltmp_ui.Dispose();
                }

                _disposed = true;
            }
        }

        //--------------------------------------------------------------
        /// <summary>
        /// 診断調査データ画面の初期化を行います。
        /// </summary>
        public bool setup()
        {
            if (!_bmu_basic_data_mgr.bmsDataListSetup())
            {
                return false;
            }
            // The slave count has to be set before setup, because setup builds the slave basic
            // table from it.
            _basic_bmu_info_ui.bmuNum = _bmu_basic_data_mgr.slaveNum;
            _basic_bcu_info_ui.setup(_parent, null);
            _basic_bmu_info_ui.setup(_parent, _basic_bcu_info_ui);
            //一度表示
            _basic_bmu_info_ui.update(_bmu_basic_data_mgr.getBmuData());

            if (!_hlss_data_mgr.bmsDataListSetup())
            {
                return false;
            }
            if (!_aidi_data_mgr.bmsDataListSetup())
            {
                return false;
            }

            _diagsys_awake_signal_ui.setup(_parent, _basic_bmu_info_ui);
            _diagsys_host_onboard_vol_ui.setup(_parent, _diagsys_awake_signal_ui);
            _diagsys_host_onboard_tmp_ui.setup(_parent, _diagsys_host_onboard_vol_ui);

            // The slave voltage/temperature table takes its row count from the switch data
            // manager's slave count, not the basic one.
            bmu_voltmp_setup(_hlss_data_mgr.slaveNum, _diagsys_host_onboard_tmp_ui);
            _hv_status_ui.setup(_parent, _bmu_voltmp_ui);
            _hall_status_ui.setup(_parent, _hv_status_ui);
            _shunt_status_ui.setup(_parent, _hall_status_ui);
            _diagsys_ins_resistance_ui.setup(_parent, _shunt_status_ui);
            hlss_ui_setup(_diagsys_ins_resistance_ui);
            aidi_ui_setup(_bcu_hss_status_ui);

            var colorConfig = models.color_config.AppColorConfig.getInstance();
            if (colorConfig != null)
            {
                // IsSubclassOf is false for InfoHeader itself, so only controls of types derived
                // from InfoHeader get the configured highlight and frame colours.
                var headers = _parent.Controls.ToList(true)
                    .Where(ctrl => ctrl.GetType().IsSubclassOf(typeof(InfoHeader)))
                    .ToList();
                foreach (var header in headers)
                {
                    (header as InfoHeader).HighLightBackColor = colorConfig.clrInfoTableHighLight;
                    (header as InfoHeader).FrameColor = colorConfig.clrInfoTableFrame;
                }
            }
            return true;
        }

        /// <summary>
        /// BMS基本情報取得タスクを開始／停止します。
        /// </summary>
        public void startTask(bool bStart)
        {
            // Both branches go to the singleton manager, so the same list is added or removed;
            // Dispose always calls the removing branch.
            if (bStart)
            {
                _cmd_list_mgr.addCmdList(_cmd_list);
            }
            else
            {
                _cmd_list_mgr.rmCmdList(_cmd_list);
            }
        }

        //--------------------------------------------------------------
        /// <summary>
        /// 画面データを更新します。
        /// </summary>
        public void updateUiData()
        {
            _cmd_list_mgr.getCommandResponse(_cmd_list);

            //--------------------------
            _basic_bcu_info_ui.update(_cmd_list);
            update_hlss_ui(_cmd_list);
            update_aidi_ui(_cmd_list);
            //--------------------------

            _basic_bmu_info_ui.update(_bmu_basic_data_mgr.getBmuData());

            //--------------------------
            _diagsys_ins_resistance_ui.update(_cmd_list);
            _diagsys_awake_signal_ui.update(_cmd_list);
            _diagsys_host_onboard_vol_ui.update(_cmd_list);
            _diagsys_host_onboard_tmp_ui.update(_cmd_list);
            _hall_status_ui.update(_cmd_list);
            _shunt_status_ui.update(_cmd_list);
            _hv_status_ui.update(_cmd_list);

            // These arrays are read only after the temperature and voltage panels have updated, so
            // the slave table shows this cycle's values; moving these lines above those updates
            // would show the previous cycle.
            var temp_arr = _diagsys_host_onboard_tmp_ui.getSlaveTempArray();
            var vol_arr = _diagsys_host_onboard_vol_ui.getSlaveVolArray();
            _bmu_voltmp_ui.update(temp_arr, vol_arr);
        }

        //--------------------------------------------------------------
        /// <summary>
        /// High-LowSideSwitchデータ更新。
        /// </summary>
        /// <param name="cmdList"></param>
        private void update_hlss_ui(udsCmdList cmdList)
        {
            if (_hlss_data_mgr == null)
            {
                return;
            }
            _hlss_data_mgr.updateData(cmdList);

            _bcu_hss_status_ui.update(_hlss_data_mgr.getHostHlssData());
            // Indexes the slave panel list by slave id, which relies on hlss_ui_setup having added
            // exactly one panel per slave.
            for (int slaveId = 0; slaveId < _hlss_data_mgr.slaveNum; slaveId++)
            {
                _bmu_hss_status_ui_list[slaveId].update(_hlss_data_mgr.getSlaveHssData(slaveId));
            }
        }

        //--------------------------------------------------------------
        /// <summary>
        /// 主機AI-DIデータ更新。
        /// </summary>
        /// <param name="cmdList"></param>
        private void update_aidi_ui(udsCmdList cmdList)
        {
            if (_aidi_data_mgr == null)
            {
                return;
            }
            _aidi_data_mgr.updateData(cmdList);

            _bcu_aidi_status_ui.update(_aidi_data_mgr.getHostAiDiData());
            // Takes the smaller of the slave count and the panel count, because slaves without AI
            // or DI inputs have no panel. For example, 3 slaves with 2 panels updates list entries
            // 0 and 1 only.
            int listLen = _aidi_data_mgr.slaveNum < _bmu_aidi_status_ui_list.Count ? _aidi_data_mgr.slaveNum : _bmu_aidi_status_ui_list.Count;
            for (int slaveId = 0; slaveId < listLen; slaveId++)
            {
                _bmu_aidi_status_ui_list[slaveId].update(_aidi_data_mgr.getSlaveAiDiData(_bmu_aidi_status_ui_list[slaveId].bmuid));
            }
        }

        //--------------------------------------------------------------
        /// <summary>
        /// 親フォームの再描画によって、描画領域を更新します。
        /// </summary>
        public void onParentSizeChanged()
        {
            _basic_bcu_info_ui.updateSize(_parent);
            // Integer division gives a row header position of a quarter of the table width; for
            // example, a width of 810 gives 202.
            _basic_bmu_info_ui.rowHeadPos = _basic_bcu_info_ui.tableRect.Width / 4;//横幅が狭い場合、0割エラーが発生するため注意
            _basic_bmu_info_ui.updateSize(_parent);

            _diagsys_awake_signal_ui.updateSize(_parent);
            _diagsys_host_onboard_vol_ui.updateSize(_parent);
            _diagsys_host_onboard_tmp_ui.updateSize(_parent);

            _bmu_voltmp_ui.rowHeadPos = _diagsys_awake_signal_ui.tableRect.Width / 4;//横幅が狭い場合、0割エラーが発生するため注意
            _bmu_voltmp_ui.updateSize(_parent);

            _hv_status_ui.updateSize(_parent);

            _hall_status_ui.rowHeadPos = _diagsys_awake_signal_ui.tableRect.Width / 4;//横幅が狭い場合、0割エラーが発生するため注意
            _hall_status_ui.updateSize(_parent);

            _shunt_status_ui.updateSize(_parent);

            _diagsys_ins_resistance_ui.updateSize(_parent);

            _bcu_hss_status_ui.rowHeadPos = _diagsys_awake_signal_ui.tableRect.Width / 4;//横幅が狭い場合、0割エラーが発生するため注意
            _bcu_hss_status_ui.updateSize(_parent);

            _bcu_aidi_status_ui.rowHeadPos = _diagsys_awake_signal_ui.tableRect.Width / 4;//横幅が狭い場合、0割エラーが発生するため注意
            _bcu_aidi_status_ui.updateSize(_parent);
        }
        #endregion
        //==============================================================
        #region private:
        /// <summary>
        /// High-LowSideSwitch詳細データ画面の初期化を行います。
        /// </summary>
        private void hlss_ui_setup(ISUIProcess_Base prev)
        {
            // Sums the HSS count over all slaves so the host panel can size itself for the slave
            // rows below it.
            int slaveHssNum = 0;//スレースも合わせてメイン側Num
            int hssNum = _hlss_data_mgr.getHostHlssData().hssNum;
            int lssNum = _hlss_data_mgr.getHostHlssData().lssNum;

            int rowStartId = hssNum + lssNum;
            for (int bmuId = 0; bmuId < _hlss_data_mgr.slaveNum; bmuId++)
            {
                slaveHssNum += _hlss_data_mgr.getSlaveHssData(bmuId).hssNum;
            }
            bcu_hss_setup(hssNum, lssNum, slaveHssNum, prev);
            //スレーブに関しては必要なだけ作成
            for (int bmuId = 0; bmuId < _hlss_data_mgr.slaveNum; bmuId++)
            {
                int hssNumB = _hlss_data_mgr.getSlaveHssData(bmuId).hssNum;
                bmu_hss_list_add(bmuId, rowStartId, hssNumB);
                rowStartId += hssNumB;
            }
        }

        //--------------------------------------------------------------
        /// <summary>
        /// 主機High-LowSideSwitch画面の初期化を行います。
        /// </summary>
        private void bcu_hss_setup(int hssNum, int lssNum, int slaveHssNum, ISUIProcess_Base prev)
        {
            _bcu_hss_status_ui.hssNum = hssNum;
            _bcu_hss_status_ui.lssNum = lssNum;
            _bcu_hss_status_ui.slaveHssNum = slaveHssNum;
            _bcu_hss_status_ui.setup(_parent, prev);
        }

        //--------------------------------------------------------------
        /// <summary>
        /// スレーブHigh-LowSideSwitch画面の初期化を行います。
        /// </summary>
        private void bmu_hss_list_add(int bmuid, int startRowId, int hssNum)
        {
            var bmu_hss = new bmsDiagsisUiHssBmu();
            bmu_hss.startRowId = startRowId;
            bmu_hss.hssNum = hssNum;
            bmu_hss.lssNum = 0;//LSSはスレーブに存在しない
            bmu_hss.bmuid = bmuid;
            _bcu_hss_status_ui.linkSlave(bmu_hss);
            bmu_hss.setup(_parent, _bcu_hss_status_ui);

            _bmu_hss_status_ui_list.Add(bmu_hss);
        }

        //--------------------------------------------------------------
        /// <summary>
        /// 主機AI/DIデータ欄の初期化を行います。
        /// </summary>
        private void aidi_ui_setup(ISUIProcess_Base prev)
        {
            var host_aidetect = _aidi_data_mgr.getHostAiDiData();
            int hssNum;

            int slaveHssNum = 0;//スレースも合わせてメイン側Num
            int rowStartId = hssNum = host_aidetect.maxNumOfAiDiSw;
            for (int bmuId = 0; bmuId < _aidi_data_mgr.slaveNum; bmuId++)
            {
                slaveHssNum += _aidi_data_mgr.getSlaveAiDiData(bmuId).maxNumOfAiDi;
            }
            bcu_aidi_setup(hssNum, slaveHssNum, _aidi_data_mgr.getHostAiDiData(), prev);
            //スレーブに関しては必要なだけ作成
            for (int bmuId = 0; bmuId < _aidi_data_mgr.slaveNum; bmuId++)
            {
                var slv_aidetect = _aidi_data_mgr.getSlaveAiDiData(bmuId);
                bmu_aidi_list_add(bmuId, rowStartId, slv_aidetect);
                // The start row moves on by each slave's maximum even when bmu_aidi_list_add
                // builds no panel for that slave. For example, with a host maximum of 5 and slaves
                // of 4, 0 and 3 inputs, slave 2 still starts at row 9.
                rowStartId += slv_aidetect.maxNumOfAiDi;
            }
        }

        //--------------------------------------------------------------
        /// <summary>
        /// 主機AI/DIデータ画面の初期化を行います。
        /// </summary>
        private void bcu_aidi_setup(int hssNum, int slaveHssNum, bcuaidiDetectData bcuData, ISUIProcess_Base prev)
        {
            _bcu_aidi_status_ui.maxAiDiSwNum = hssNum;
            _bcu_aidi_status_ui.allSlaveAiDiSwNum = slaveHssNum;
            _bcu_aidi_status_ui.aiNum = bcuData.aiDetectArray.Length;
            _bcu_aidi_status_ui.diNum = bcuData.diDetectArray.Length;
            _bcu_aidi_status_ui.swNum = bcuData.swDetectArray.Length;
            _bcu_aidi_status_ui.setup(_parent, prev);
        }

        //--------------------------------------------------------------
        /// <summary>
        /// スレーブAI・DIデータ欄の初期化を行います。
        /// </summary>
        private void bmu_aidi_list_add(int bmuid, int startRowId, bmuaidiDetectData bmuData)
        {
            var bmu_aidiui = new bmsDiagsisUiBmuAidi();
            bmu_aidiui.startRowId = startRowId;
            bmu_aidiui.maxAiDiSwNum = bmuData.maxNumOfAiDi;
            bmu_aidiui.bmuid = bmuid;
            bmu_aidiui.aiNum = bmuData.aiDetectArray.Length;
            bmu_aidiui.diNum = bmuData.diDetectArray.Length;
            bmu_aidiui.swNum = 0;
            if (bmu_aidiui.aiNum > 0 || bmu_aidiui.diNum > 0)
            {
                _bcu_aidi_status_ui.linkSlave(bmu_aidiui);
                bmu_aidiui.setup(_parent, _bcu_aidi_status_ui);
                _bmu_aidi_status_ui_list.Add(bmu_aidiui);
            }
        }
        //--------------------------------------------------------------
        /// <summary>
        /// スレーブ温度・ﾊｲﾎﾞﾙ表示データ欄の初期化を行います。
        /// </summary>
        private void bmu_voltmp_setup(int bmuNum, ISUIProcess_Base prev)
        {
            _bmu_voltmp_ui.bmuNum = bmuNum;
            _bmu_voltmp_ui.setup(_parent, prev);
        }
        #endregion
        //==============================================================
        #region プロパティ
        /// <summary>
        /// 通信向けインスタンスＩＤ。
        /// </summary>
        static private readonly Guid _guid = Guid.NewGuid();
        #endregion
    }
}
