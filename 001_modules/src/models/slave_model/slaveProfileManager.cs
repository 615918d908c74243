/*
 * Loads every slave profile from the model folder when constructed and looks profiles up by model
 * id.
 */
using System.Collections.Generic;
using System.Linq;
using models.config_base;

namespace models.slave_model
{
    class slaveProfileManager:JsonConfigManager_Base
    {
        const string ModelFolder = @"slave_machine_models\";

        internal slaveProfileManager()
        {
            read_config_list_p2<slaveMachineProfile>(ModelFolder);
        }

        /// <summary>
        /// Returns Copy of the first loaded profile whose modelId matches, or null when none
        /// matches.
        /// </summary>
        public slaveMachineProfile createModelById(int id)
        {
            foreach (var item1 in _list)
            {
                var item = item1 as slaveMachineProfile;
                if (id == item.modelId)
                {
                    return item.Copy<slaveMachineProfile>();
                }
            }
            return null;
        }

        public List<int> getAllSlaveProfileIds()
        {
            var lst_id = new List<int>();
            foreach (var item1 in _list)
            {
                var item = item1 as slaveMachineProfile;
                // Entries that are not slaveMachineProfile are skipped.
                if(item != null)
                    lst_id.Add(item.modelId);
            }
            return lst_id;
        }

        /// <summary>
        /// Each call builds a new manager, so the folder is read again every time.
        /// </summary>
        public static List<slaveMachineProfile> getAllProfiles()
        {
            return (new slaveProfileManager())._list.
                Select(profile => profile as slaveMachineProfile).ToList();
        }
    }
}
