/*
 * Abstract base for one slave unit that holds a list of port data objects, which subclasses fill
 * through addPort. It reports the port count and the largest port size, and gets or assigns each
 * port's lrMap by list position.
 */
using DORVORIA.Common;
using models.slave_model;
using System.Collections.Generic;
using System.Linq;

namespace infomation_and_status.modules.ind_battery.data
{
    public abstract class indSlaveDataBase
    {
        public int _machine_model_id;
        public string _machine_model_name;
        protected List<indPortDataBase> _port_list;

        public abstract void addPort(string portName, int sensorNum);
        public abstract indPortDataBase getPortData(int portId);

        protected indSlaveDataBase(int modelId, string modelName)
        {
            _machine_model_id = modelId;
            _machine_model_name = modelName;
            _port_list = new List<indPortDataBase>();
        }

        public int portNum { get { return _port_list.Count; } }

        /// <summary>
        /// Returns zero when there are no ports; otherwise it returns the largest size. Example:
        /// ports of 12 and 8 give 12.
        /// </summary>
        public int getMaxPortSize()
        {
            if (_port_list == null || _port_list.Count == 0) { return 0; }
            return (from s in _port_list select s.size).Max();
        }

        public List<indBrdLrMap> lrMap
        {
            get { return (from item in _port_list select item.lrMap).ToList(); }
            set
            {
                if (_port_list == null || value == null) return;
                // Maps are paired with ports by index, and extra maps or ports are left untouched,
                // so ports must exist before maps are assigned.
                for (int i = 0; i < _port_list.Count && i < value.Count; i++)
                {
                    _port_list[i].lrMap = value[i];
                }
            }
        }
        
    }
}
