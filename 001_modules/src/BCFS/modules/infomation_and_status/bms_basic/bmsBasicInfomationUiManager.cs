/*
 * Owns the controller and slave identity tables on one parent control, plus the slave data list
 * that sizes the second table. setup must succeed before update or onParentSizeChanged is called,
 * and update refreshes only the slave table.
 */
using System;
using System.Windows.Forms;
using BCFS.modules.infomation_and_status.bms_basic;
using BCFS.modules.infomation_and_status;
using models.slave_model;

namespace BCFS.modules.infomation_and_status.bms_basic
{
    public class bmsBasicInfomationUiManager
    {
        public bmsBasicInfomationUiManager(Control parent)
        {
            _parent = parent;

            _bmu_basic_data_mgr = new bmuBasicInfomationDataManager();

            _basic_bcu_info_ui = new bmsbcuBasicInfomationUi();

            _basic_bmu_info_ui = new bmsbmuBasicInfomationUi();
        }

        /// <summary>
        /// Returns false without creating either table if the slave list cannot be built. The
        /// controller table is set up first so that the slave table can be placed after it.
        /// </summary>
        public Boolean setup()
        {
            if (!_bmu_basic_data_mgr.bmsDataListSetup()) return false;

            _basic_bmu_info_ui.bmuNum = _bmu_basic_data_mgr.slaveNum;

            _basic_bcu_info_ui.setup(_parent, null);
            _basic_bmu_info_ui.setup(_parent, _basic_bcu_info_ui);

            return true;
        }

        public void update()
        {
            _basic_bmu_info_ui.update(_bmu_basic_data_mgr.getBmuData());
        }

        /// <summary>
        /// The controller table is resized first because the slave table's row header position is a
        /// quarter of its new width: a width of 800 gives 200.
        /// </summary>
        public void onParentSizeChanged()
        {
            _basic_bcu_info_ui.updateSize(_parent);
            _basic_bmu_info_ui.rowHeadPos = _basic_bcu_info_ui.tableRect.Width / 4;
            _basic_bmu_info_ui.updateSize(_parent);
        }

        private readonly bmsbcuBasicInfomationUi _basic_bcu_info_ui;
        private readonly bmsbmuBasicInfomationUi _basic_bmu_info_ui;
        private readonly bmuBasicInfomationDataManager _bmu_basic_data_mgr;
        private readonly Control _parent;
    }
}
