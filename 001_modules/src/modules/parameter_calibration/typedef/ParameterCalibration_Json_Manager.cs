/*
 * Gathers calibration categories read from a configuration subfolder and holds them in one
 * process-wide instance. The constructor loads the base list, then builds two derived lists: the
 * categories sorted by ID and, at matching indexes, each category's view. Screens read those lists
 * through properties, and a lookup by page caption searches the loaded list directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using modules.parameter_calibration.typedef;

namespace modules.parameter_calibration.typedef
{
    public class ParameterCalibration_Json_Manager : models.config_base.JsonConfigManager_Base
    {
        private const string _subfolder_name = @"parameter_calibration_config\";
        protected List<ParameterCalibration_Classification> _classification_list;
        protected List<modules.parameter_calibration.view.ParameterCalibrationViewbase> _processor_list;

        private static volatile ParameterCalibration_Json_Manager _instance = null;
        public static readonly Object syslock = new Object();

        #region "Singleton pattern"
        /// <summary>
        /// Creates the instance on first call, which loads and sorts the configuration, and returns
        /// the same instance afterward.
        /// </summary>
        public static ParameterCalibration_Json_Manager getInstance()
        {
            if (_instance == null)
            {
                _instance = new ParameterCalibration_Json_Manager();
            }
            return _instance;
        }

        /// <summary>
        /// singleton will never instantiated outside
        /// </summary>
        protected ParameterCalibration_Json_Manager() : base()
        {
            // Loading must come first, since the sort reads the list the base class filled.
            read_config_list_p2<ParameterCalibration_Classification>(_subfolder_name);
            create_sort_list();
        }
        ~ParameterCalibration_Json_Manager()
        {
        }
        #endregion

        protected void create_sort_list()
        {
            _classification_list = new List<ParameterCalibration_Classification>();
            foreach (models.config_base.JsonConfig_Base x in _list)
            {
                _classification_list.Add(x as ParameterCalibration_Classification);
            }

            // Exchange sort, ascending by ClassificationID; equal IDs are never swapped. For IDs
            // 3,1,2: the first pass swaps 3 and 1 giving 1,3,2, the second swaps 3 and 2 giving
            // 1,2,3.
            for (Int32 oi = 0; oi < _classification_list.Count; oi++)
            {
                for (Int32 ni = oi + 1; ni < _classification_list.Count; ni++)
                {
                    if (_classification_list[ni].ClassificationID < _classification_list[oi].ClassificationID)
                    {
                        ParameterCalibration_Classification tmp = _classification_list[oi];
                        _classification_list[oi] = _classification_list[ni];
                        _classification_list[ni] = tmp;
                    }
                }
            }

            // Built after sorting so the view at each index belongs to the category at the same
            // index of the sorted list.
            _processor_list = new List<view.ParameterCalibrationViewbase>();
            foreach (ParameterCalibration_Classification classificationObj in _classification_list)
            {
                _processor_list.Add(classificationObj.ProcessView);
            }
        }

        #region "Public interface"
        public List<ParameterCalibration_Classification> classificationList
        {
            get
            {
                return _classification_list;
            }
        }

        public List<view.ParameterCalibrationViewbase> processorList
        {
            get
            {
                return _processor_list;
            }
        }

        /// <summary>
        /// get ParameterCalibration_Classification from config list by PageCaptionText
        /// </summary>
        /// <param name="strClassification"></param>
        /// <returns></returns>
        public ParameterCalibration_Classification getJsonConfig(String strClassification)
        {
            if (_list == null)
                return null;
            // Searches the unsorted loaded list, so with duplicate captions the first one loaded
            // wins; no match gives null.
            return _list.Select(x => x as ParameterCalibration_Classification)
                        .FirstOrDefault(profile => profile.PageCaptionText == strClassification);
        }
        #endregion
    }
}
