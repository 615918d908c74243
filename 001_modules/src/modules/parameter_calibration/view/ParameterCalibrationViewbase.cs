/*
 * Drives one calibration page whose groups come from a ParameterCalibration_Classification.
 * init_link_classification must attach that configuration first. init then builds a grid whose row
 * headers each span one group's items. The other methods loop over the groups to reset cells to
 * N/A, write to the device, restore or compare colours, and move values to and from a data
 * collection. Reading, writing and converting one group throw NotSupportedException here, so a
 * derived page must override them before the write and save paths can run. Most methods return
 * early or empty while no configuration is attached, but init needs one.
 */
using Newtonsoft.Json;
using modules.parameter_calibration.typedef;
using supportLibsNet;
using SourceGrid;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using uds_comm;

namespace modules.parameter_calibration.view
{
    /// <summary>
    /// With OptOut, Json.NET serializes public members such as hostGrid and PageCaptionText unless
    /// they are marked to be ignored; the protected fields are not serialized by default.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class ParameterCalibrationViewbase
    {
        /// <summary>
        /// Null until init_link_classification runs. Every group-wide method checks it, except
        /// init_grid.
        /// </summary>
        protected ParameterCalibration_Classification _json_config;
        protected UDSComm _uds_comm;
        protected SourceGrid.Grid _grid;
        protected string _page_caption;

        public ParameterCalibrationViewbase()
        {
            // Takes the communication object from UDSComm.getInstance instead of creating one per
            // page.
            _uds_comm = UDSComm.getInstance();
        }
        ~ParameterCalibrationViewbase()
        {
        }

        public virtual void init_link_classification(ParameterCalibration_Classification jsonConfig)
        {
            _json_config = jsonConfig;
            // The caption is copied once here, so later changes to PageCaptionText on the
            // configuration don't reach PageCaptionText on this page.
            _page_caption = _json_config.PageCaptionText;
        }

        public virtual bool init(SourceGrid.Grid uiGrid)
        {
            _grid = uiGrid;
            // Calling init before init_link_classification throws a NullReferenceException inside
            // init_grid, because init_grid reads _json_config without a check.
            init_grid(_grid);
            return true;
        }
        public Grid hostGrid { get { return _grid; } }
        public virtual void update_system_value ()
        {
            throw new NotSupportedException();
        }

        public virtual void update_calibration_value()
        {
            throw new NotSupportedException();
        }

        public virtual bool write_calibration_value(ParameterCalibration_SubClassification subClassification)
        {
            throw new NotSupportedException();
        }

        public virtual ParameterCalibration_FormatData convert_to_save_data(ParameterCalibration_SubClassification subClassification)
        {
            throw new NotSupportedException();
        }

        public virtual List<ParameterCalibration_SubClassification> write_page_calibrataion_data_to_device()
        {
            // The returned list holds the groups whose write failed; an empty list means every
            // write succeeded or no configuration is attached.
            List<ParameterCalibration_SubClassification> res = new List<ParameterCalibration_SubClassification>();
            if (_json_config == null)
            {
                return res;
            }

            // AddRange consumes the query eagerly, so write_calibration_value runs on every group
            // even after one fails; a group is kept only when the write returns false.
            res.AddRange(
                _json_config.SubClassification.Select(sub => new
                {
                        sub,
                        berr = write_calibration_value(sub)
                    }).Where(c => c.berr == false).Select(c => c.sub)
                );


            return res;
        }

        public void calibrationRestoreBackColor()
        {
            if (_json_config == null)
            {
                return;
            }
            foreach (var subItem in _json_config.SubClassification)
            {
                subItem.calibrationRestoreBackColor();
            }
        }

        /// <summary>
        /// Delegates the comparison and recolouring to each group; calibrationRestoreBackColor is
        /// its counterpart for restoring colours.
        /// </summary>
        public void checkAndSetDiffColor()
        {
            if (_json_config == null)
            {
                return;
            }
            foreach (var subItem in _json_config.SubClassification)
            {
                subItem.checkAndSetDiffColor();
            }
        }

        public string PageCaptionText
        {
            get { return _page_caption; }
        }

        public virtual string genFileNameTool()
        {
            if (( _json_config == null))
            {
                return string.Empty;
            }
            // For example, VersionMin "A" and VersionMax "B" give "A_B".
            return _json_config.VersionMin + "_" + _json_config.VersionMax;
        }

        /// <summary>
        /// Virtual, so a derived page can tighten the rule for writing without changing the rule
        /// for saving in should_save_sub_classification, which applies the same three checks.
        /// </summary>
        protected virtual bool should_write_sub_classification(ParameterCalibration_SubClassification sub)
        {
            if (sub == null || sub.isValueDidValid == false || sub.isAllClibrationDataValid() == false)
            {
                // 跳过这个数据
                return false;
            }
            return true;
        }

        protected bool should_save_sub_classification(ParameterCalibration_SubClassification sub)
        {
            if (sub == null || sub.isValueDidValid == false || sub.isAllClibrationDataValid() == false) 
            {
                // 跳过这个数据
                return false;
            }
            return true;
        }

        public virtual bool loadCalibrationFromData(ParameterCalibration_DataCollection dataCollection)
        {
            if (dataCollection == null || _json_config == null || _json_config.SubClassification == null)
            {
                return false;
            }

            foreach(ParameterCalibration_SubClassification sub in _json_config.SubClassification)
            {
                // Groups are matched by classificationText; a group with no matching entry keeps
                // its current values.
                ParameterCalibration_Data_Base collectionItem = dataCollection.get_sub_classification_data(sub.classificationText);
                if (collectionItem != null)
                {
                    // The stored value strings are passed as an array together with the literal
                    // "????", which goes to setAllCalibrationValueWithNotSavedCheck unchanged.
                    sub.setAllCalibrationValueWithNotSavedCheck(collectionItem.get_value_string_list().ToArray(), "????");
                }
            }

            // Returns true once the configuration and collection are present, even if no group
            // matched.
            return true;
        }

        public virtual void saveCalibrationToData (ParameterCalibration_DataCollection dataCollection)
        {
            if (dataCollection == null || _json_config == null || _json_config.SubClassification == null)
            {
                return;
            }

            foreach (var sub in _json_config.SubClassification)
            {
                if (should_save_sub_classification(sub))
                {
                    // convert_to_save_data throws here unless a derived page overrides it. A null
                    // result skips the group without failing.
                    ParameterCalibration_FormatData sub_item_data_collection = convert_to_save_data(sub);
                    if (sub_item_data_collection != null)
                    {
                        // The entry name is overwritten with the group's classificationText, the
                        // same text loadCalibrationFromData passes to get_sub_classification_data.
                        sub_item_data_collection.Name = sub.classificationText;
                        dataCollection.FormatDataList.Add(sub_item_data_collection);
                    }
                }
            }
        }

        public virtual void add_all_button_event()
        {
            if  (_json_config == null)
            {
                return;
            }
            foreach (var sub in _json_config.SubClassification)
            {
                // Every group's buttons go to row_btn_click_event, which does nothing in this
                // class.
                sub.addClickEvent(row_btn_click_event);
            }
        }

        public virtual void row_btn_click_event(object sender, EventArgs e)
        {
            
        }

        public virtual void set_all_system_data_to_na()
        {
            if (_json_config == null)
            {
                return;
            }

            for (int i=0; i<_json_config.SubClassificationNum; i++)
            {
                ParameterCalibration_SubClassification sub = _json_config.getSubClassification(i);
                // The cells show "N/A" and are then disabled, so the user can't edit them until
                // other code enables them again.
                sub.setAllSystemValue("N/A");
                sub.enableAllSystemCell(false);
            }
        }

        public virtual void set_all_calibrataion_data_to_na()
        {
            if (_json_config == null)
            {
                return;
            }

            for (int i = 0; i < _json_config.SubClassificationNum; i++)
            {
                ParameterCalibration_SubClassification sub = _json_config.getSubClassification(i);
                sub.setAllCalibrationValue("N/A");
                sub.enableAllCalibrationCell(false);
            }
        }

        public virtual bool isAllCalibrationDataValid()
        {
            if (_json_config == null)
            {
                return false;
            }

            if (_json_config.TotalItemOfAllSubClassification == null)
            {
                return false;
            }
            // An empty item array gives true; any null or invalid item stops the loop and gives
            // false.
            bool bRes = true;
            foreach (var item in _json_config.TotalItemOfAllSubClassification)
            {
                if (item == null)
                {
                    bRes = false;
                    break;
                }

                if (item.isCalibrationValueValid == false)
                {
                    bRes = false;
                    break;
                }
            }
            return bRes;
        }


        protected void init_grid(SourceGrid.Grid myGrid)
        {
            int numOfRow = _json_config.TotalItemNumOfSubClassification;
            string[] columns = _json_config.Columns;
            int columnLen = columns.Length;
            // One extra row holds the column headers, and one extra column is added on top of the
            // configured column count.
            myGrid.Redim(numOfRow + 1, columnLen + 1);
            myGrid.FixedRows = 1;
            myGrid.FixedColumns = 1;
            myGrid.CustomSort = myGrid.EnableSort = false;

            myGrid.OptimizeMode = SourceGrid.CellOptimizeMode.ForRows;
            myGrid.SelectionMode = SourceGrid.GridSelectionMode.Row;
            myGrid.BorderStyle = BorderStyle.FixedSingle;

            for (int j = 0; j < columnLen; j++)
            {
                // Header text is placed from column 0 onward in the order of the Columns array.
                myGrid[0, j] = new MyHeader(columns[j], myGrid.Font);
            }

            ParameterCalibration_Item_Base[] allItem = _json_config.TotalItemOfAllSubClassification;
            int subClsNum = _json_config.SubClassificationNum;
            SourceGrid.Cells.Views.Cell rowHeaderView = new SourceGrid.Cells.Views.Cell();
            rowHeaderView.BackColor = myGrid.BackColor;
            rowHeaderView.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;

            SourceGrid.Cells.Views.Cell itemView = new SourceGrid.Cells.Views.Cell();
            itemView.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
            int rowIndex = 1;
            for (int i = 0; i < subClsNum; i++)
            {
                ParameterCalibration_SubClassification subCls = _json_config.getSubClassification(i);
                // Each group header spans itemNum rows. For example, groups of 3 and 2 items put
                // headers at rows 1 and 4, and rowIndex ends at 6.
                myGrid[rowIndex, 0] = new SourceGrid.Cells.RowHeader(subCls.classificationText)
                {
                    RowSpan = subCls.itemNum,
                    View = rowHeaderView
                };

                rowIndex += subCls.itemNum;
            }

            for (int i = 0; i < allItem.Length; i++)
            {
                // Item i goes to row i+1, so TotalItemOfAllSubClassification must list items in
                // group order, and its length must equal the sum of itemNum, or the items won't
                // line up with the group headers above.
                int currentRowIndex = i + 1;
                allItem[i].createGridRowCells(myGrid, currentRowIndex, itemView);
            }


            // The first two columns are taken out of auto-sizing so the fixed widths of 140 and
            // 220 set after the row auto-size stay as set.
            myGrid.Columns[0].AutoSizeMode = SourceGrid.AutoSizeMode.None;
            myGrid.Columns[1].AutoSizeMode = SourceGrid.AutoSizeMode.None;

            myGrid.Rows.AutoSize(saveStretch: true);
            myGrid.Columns[0].Width = 140;
            myGrid.Columns[1].Width = 220;

            // Only the columns from index 2 onward stretch to fill the remaining width.
            for (int i = 2; i < myGrid.ColumnsCount; i++)
            {
                myGrid.Columns[i].AutoSizeMode = SourceGrid.AutoSizeMode.EnableStretch;
            }

            myGrid.AutoStretchColumnsToFitWidth = true;
            // The handler stretches the columns again on every resize. It is added on each call,
            // so calling init again on the same grid adds another handler.
            myGrid.SizeChanged += (sender, e) =>
            {
                myGrid.Columns.StretchToFit();
            };


        }
    }
}
