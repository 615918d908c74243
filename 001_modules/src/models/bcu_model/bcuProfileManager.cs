/*
 * Keeps the controller model profiles read from the host_machine_models folder and selects one as
 * the current profile. The choice comes either from the model id the connected controller reports
 * over the diagnostic link, or from a placeholder ("fake") model. The locking public members share
 * the lock object owned by slaveModelListWithLrMap, then call a protected _imp method that does
 * the work without locking. The selected profile is whatever Copy() returns for the matching
 * loaded entry. Its relay codes are then set from the controller's relay reply, from the idle
 * codes, or from the fake codes, and _established records which of these paths produced it.
 */
using System;
using System.Collections.Generic;
using models.config_base;
using Newtonsoft.Json;
using uds_comm;

using System.Linq;

namespace models.bcu_model
{
    public class bcuProfileManager : JsonConfigManager_Base
    {
        private static volatile bcuProfileManager _instance;

        /// <summary>
        /// Double-checked creation: the volatile field and the second null test inside the lock
        /// keep two threads from both building the manager.
        /// </summary>
        public static bcuProfileManager getInstance()
        {
            if( _instance == null)
            {
                lock(models.slave_model.slaveModelListWithLrMap.syslock)
                {
                    if (_instance == null)
                    {
                        _instance = new bcuProfileManager();
                    }
                }
            }
            return _instance;
        }

        protected volatile bcuProfile _bcu_profile;

        protected volatile profileEstablishState _established = profileEstablishState.no;
        
        private readonly UDSComm _uds_comm;

        protected bcuProfileManager()
        {
            // Profiles are read from the JSON files in host_machine_models into the base class's
            // _list as bcuProfile objects.
            read_config_list<bcuProfile>("host_machine_models\\");

            foreach (JsonConfig_Base item in _list) {
            }

            _uds_comm = UDSComm.getInstance();
        }

        /// <summary>
        /// 获取目前配置文件的建立状态
        /// 线程安全版本
        /// </summary>
        public profileEstablishState established
        {
            get
            {
                lock (models.slave_model.slaveModelListWithLrMap.syslock)
                {
                    return _established;
                }
            }
        }

        /// <summary>
        /// 当前是否已经处于可使用的建立状态
        /// </summary>
        public bool isAvailableEstablishedState
        {
            get
            {
                // Returns true once a real model has been set up, or when only the fake one is,
                // and false while no profile is established.
                lock (models.slave_model.slaveModelListWithLrMap.syslock)
                {
                    if (_established == profileEstablishState.yes)
                    {
                        return true;
                    }
                    else if (_established == profileEstablishState.fake)
                    {
                        return true;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// 获取目前选用的型号配置
        /// </summary>
        /// <returns></returns>
        public bcuProfile getProfile()
        {
            lock (models.slave_model.slaveModelListWithLrMap.syslock)
            {
                return this._bcu_profile;
            }
        }

        /// <summary>
        /// 依据ECU返回的值，而自动设置配置型号
        /// 目前使用的是： system->query_dev_modle_id
        /// </summary>
        public bool updateModel()
        {
            lock (models.slave_model.slaveModelListWithLrMap.syslock)
            {
                return update_model_imp();
            }
        }

        /// <summary>
        /// 依据ECU型号对象更新
        /// </summary>
        /// <param name="bcuModelId">BCU型号ID</param>
        /// <returns></returns>
        public bool updateModel(int bcuModelId)
        {
            lock (models.slave_model.slaveModelListWithLrMap.syslock)
            {
                return update_model_imp(bcuModelId);
            }
        }

        protected bool update_model_imp()
        {
            // The state is reset to no first, so if the lookup below fails the manager stays not
            // established and the profile is null.
            this._established = profileEstablishState.no;

            int bcuId;
            bool bSuccess;
            uds_get_dev_id_list(out bcuId, out bSuccess);
            // If the controller does not answer positively, the placeholder model is set up
            // instead. True is returned even when that setup found no profile.
            if (!bSuccess)
            {
                this.setup_fake_model_imp();
                return true;
            }

            _bcu_profile = get_model_by_id_imp(bcuId);
            if (_bcu_profile == null)
            {
                return false;
            }

            // The relay result is not checked here. A failed relay read still marks the model
            // established, with every relay on its idle code.
            setup_relay_config();//更新继电器配置

            this._established = profileEstablishState.yes;
            return true;
        }

        protected bool update_model_imp(int bcuId)
        {
            _established = profileEstablishState.no;

            _bcu_profile = get_model_by_id_imp(bcuId);
            if (_bcu_profile == null)
            {
                return false;
            }

            setup_relay_config();//更新继电器配置

            _established = profileEstablishState.yes;
            return true;
        }
        
        protected bool setup_relay_config()
        {
            //获取继电器配置
            bool bSuccess;
            List<udsByte >relay_config = uds_get_relay_config(out bSuccess);

            if (bSuccess && _bcu_profile != null)
            {
                // Reply byte i goes to relay i. Bytes past the profile's relay count are refused
                // by relay_set_func, and relays past the reply length keep whatever code the copy
                // already held.
                for (int i = 0; i < relay_config.Count; ++i)
                {
                    _bcu_profile.relay_set_func(i, relay_config[i].Value);
                }
            }
            else if( _bcu_profile != null )
            {
                _bcu_profile.relay_set_to_idle_func();
            }

            return bSuccess;
        }

        /// <summary>
        /// 获取虚拟型号id
        /// </summary>
        /// <returns></returns>
        public int getFakeModelId()
        {
            lock (models.slave_model.slaveModelListWithLrMap.syslock)
            {
                return create_fake_model_id();
            }
        }

        /// <summary>
        /// Picks the first id at or below 128 in list order; if there is none, it picks the first
        /// id; with no profiles loaded it returns -1. Example: ids [200, 150, 5, 100] give 5, and
        /// ids [200, 300] give 200.
        /// </summary>
        protected int create_fake_model_id()
        {
            var list = get_all_profile_ids();

            if (list == null || list.Count <= 0)
            {
                return -1;
            }

            int fakeModelId = list[0];

            foreach( int id in list)
            {
                if( id <= 128)
                {
                    fakeModelId = id;
                    break;
                }
            }

            return fakeModelId;
        }

        /// <summary>
        /// 建立一个虚拟的配置文件
        /// </summary>
        /// <param name="modelId"></param>
        /// <returns>返回真的话说明建立成功</returns>
        public bool setupFakeModel(int modelId)
        {
            lock (models.slave_model.slaveModelListWithLrMap.syslock)
            {
                return setup_fake_model_imp(modelId);
            }
        }

        /// <summary>
        /// 使用自动选取的虚拟型号id创建配置
        /// </summary>
        /// <returns></returns>
        public bool setupFakeModel()
        {
            lock (models.slave_model.slaveModelListWithLrMap.syslock)
            {
                return setup_fake_model_imp();
            }
        }

        protected bool setup_fake_model_imp()
        {
            int fakeModelId = create_fake_model_id();
            return setup_fake_model_imp(fakeModelId);
        }

        protected bool setup_fake_model_imp(int modelId)
        {
            // As on the real path, a failed lookup (for example id -1 from an empty list) leaves
            // the state at no and the profile null, and false is returned.
            this._established = profileEstablishState.no;

            _bcu_profile = get_model_by_id_imp(modelId);
            if (_bcu_profile == null)
            {
                return false;
            }

            _bcu_profile.relay_set_to_fake_func();
            this._established = profileEstablishState.fake;
            return true;
        }

        public bcuProfile getModelById(int id)
        {
            lock(models.slave_model.slaveModelListWithLrMap.syslock)
            {
                return get_model_by_id_imp(id);
            }
        }
        
        /// <summary>
        /// Returns Copy() of the first loaded profile whose modelId matches, rather than the stored
        /// object, or null when none matches. This member takes no lock itself; getModelById is its
        /// locked wrapper.
        /// </summary>
        public bcuProfile get_model_by_id_imp(int id)
        {
            foreach( JsonConfig_Base profile in _list)
            {
                if (id == (profile as bcuProfile).modelId)
                {
                    return (profile as bcuProfile).Copy();
                }
            }
            return null;
        }

        /// <summary>
        /// 获取所有配置对象信息
        /// </summary>
        /// <returns></returns>
        public List<bcuProfile> getAllProfiles()
        {
            return get_all_profiles_imp();
        }

        protected List<bcuProfile> get_all_profiles_imp()
        {
            return _list.Select(x => x as bcuProfile).ToList();
        }

        protected List<int> get_all_profile_ids()
        {
            // Null results of the cast are dropped before modelId is read, so the ids keep file
            // order among the bcuProfile entries.
            return get_all_profiles_imp().Where(x => x != null).Select(x => x.modelId).ToList();
        }
        
        /// <summary>
        /// Sends the relay function request with a 600 ms timeout. bSuccess is true only for a
        /// positive response, and the relay list is taken from the request whatever the outcome.
        /// </summary>
        protected List<udsByte> uds_get_relay_config(out bool bSuccess)
        {
            UDSDIDGetRelayFunctionConfig configReq = new UDSDIDGetRelayFunctionConfig();
            configReq.TimeOutMs = 600;
            _uds_comm.Transmit(configReq, 3);
            bSuccess = configReq.isPositiveResponse;
            return configReq.getRelayConfig();
        }

        /// <summary>
        /// Follows the same pattern for the device id request, with an 800 ms timeout. The BCU id
        /// comes out through bcuId, and the BMU model id list is returned; update_model_imp does
        /// not use that list.
        /// </summary>
        protected List<int> uds_get_dev_id_list(out int bcuId, out bool bSuccess)
        {
            UDSDIDSystemDevIDList reqCmd = new UDSDIDSystemDevIDList();
            reqCmd.TimeOutMs = 800;
            _uds_comm.Transmit(reqCmd, 3);
            bSuccess = reqCmd.isPositiveResponse;

            bcuId = reqCmd.getBCUModelID();

            return reqCmd.getBMUModelIDList();
        }
    }
}
