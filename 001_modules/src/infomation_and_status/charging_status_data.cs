/*
 * Holds the charging-side readings of the controller and refreshes them from diagnostic responses.
 * Each manager class publishes a static localCmdList naming the commands it reads. Its update
 * method builds fresh command objects of the same kinds, hands each one to
 * udsCmdList.getCommandResponse, and copies the parsed values into a data object it owns. A caller
 * keeps one manager instance, calls update once the commands have been answered, and then reads
 * the data through the getter or property. That getter always returns the same object, whose
 * contents are overwritten on each update. Every update method returns true and reports nothing
 * about missing responses.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using uds_comm;

namespace infomation_and_status
{
    namespace modules
    {
        namespace charging_status
        {
            namespace data
            {
                /// <summary>
                /// Holds two groups of diagnosis words, one for charge and one for discharge, each
                /// filled by position from a response list. Every field starts as a default
                /// udsByte2NoInv, so a property never returns null. A short list leaves the later
                /// fields holding whatever they held before.
                /// </summary>
                public class chargeDischargeDiagnosis
                {
                    /// <summary>
                    /// Assigns list entries in the fixed order self, mark, act, undefined, and
                    /// returns as soon as the list is used up. For example, a two-entry list sets
                    /// self and mark and leaves act and undefined unchanged. A null or empty list
                    /// changes nothing, and entries past the fourth are never read.
                    /// </summary>
                    internal void update_discharge(List<udsByte2NoInv> list)
                    {
                        if (list == null || list.Count <= 0)
                        {
                            return;
                        }
                        int list_index = 0;
                        _discharge_self = list[list_index++];
                        if (list_index >= list.Count)
                        {
                            return;
                        }
                        _discharge_mark = list[list_index++];
                        if (list_index >= list.Count)
                        {
                            return;
                        }
                        _discharge_act = list[list_index++];
                        if (list_index >= list.Count)
                        {
                            return;
                        }
                        _discharge_undefined = list[list_index];
                    }

                    /// <summary>
                    /// Uses the same positional scheme as update_discharge, but with five slots:
                    /// the extra gb word sits between act and undefined. A three-entry list
                    /// therefore sets only self, mark and act.
                    /// </summary>
                    internal void update_charge(List<udsByte2NoInv> list)
                    {
                        if (list == null || list.Count <= 0)
                        {
                            return;
                        }
                        int list_index = 0;
                        _charge_self = list[list_index++];
                        if (list_index >= list.Count)
                        {
                            return;
                        }
                        _charge_mark = list[list_index++];
                        if (list_index >= list.Count)
                        {
                            return;
                        }
                        _charge_act = list[list_index++];
                        if (list_index >= list.Count)
                        {
                            return;
                        }
                        _charge_gb = list[list_index++];
                        if (list_index >= list.Count)
                        {
                            return;
                        }
                        _charge_undefined = list[list_index];
                    }

                    public udsByte2NoInv dischargeSelf { get { return _discharge_self; } }
                    public udsByte2NoInv dischargeMark { get { return _discharge_mark; } }
                    public udsByte2NoInv dischargeAction { get { return _discharge_act; } }
                    public udsByte2NoInv dischargeUndefined { get { return _discharge_undefined; } }

                    public udsByte2NoInv chargeSelf { get { return _charge_self; } }
                    public udsByte2NoInv chargeMark { get { return _charge_mark; } }
                    public udsByte2NoInv chargeAction { get { return _charge_act; } }
                    public udsByte2NoInv chargeGb { get { return _charge_gb; } }
                    public udsByte2NoInv chargeUndefined { get { return _charge_undefined; } }

                    private udsByte2NoInv _discharge_self = new udsByte2NoInv();
                    private udsByte2NoInv _discharge_mark = new udsByte2NoInv();
                    private udsByte2NoInv _discharge_act = new udsByte2NoInv();
                    private udsByte2NoInv _discharge_undefined = new udsByte2NoInv();

                    private udsByte2NoInv _charge_self = new udsByte2NoInv();
                    private udsByte2NoInv _charge_mark = new udsByte2NoInv();
                    private udsByte2NoInv _charge_act = new udsByte2NoInv();
                    private udsByte2NoInv _charge_gb = new udsByte2NoInv();
                    private udsByte2NoInv _charge_undefined = new udsByte2NoInv();
                }
                
                /// <summary>
                /// Plain holder of the latest charging readings, written field by field by
                /// chargingStatusDataManager and handed out by reference.
                /// </summary>
                public class chargingStatusData
                {
                    /// <summary>
                    /// There is one CC slot per value of UDSDIDChargingCCStatus.EnumID. The manager
                    /// writes slot (int)id, so the enum values must run from zero without gaps for
                    /// every id to fall inside these arrays.
                    /// </summary>
                    private static readonly int _cc_num = Enum.GetValues(typeof(UDSDIDChargingCCStatus.EnumID)).Length;
                    public chargingStatusData()
                    {
                        // Both arrays start with default slots, which are filled only when
                        // charger_status_data_update runs.
                        cc_resister = new udsInsResistance_ohm[_cc_num];
                        cc_vol = new udsIndVoltage[_cc_num];
                    }
                    public udsInsResistance_ohm[] cc_resister;
                    public udsIndVoltage[] cc_vol;
                    public udsFrequency cp_pwm;
                    public udsDutyCycle cp_dutycycle;
                    public udsByte _charging_type;
                    public udsByte _charger_protocol;
                    public udsBool _conn_status;
                    public udsBool _open_status;
                    public udsBool _online_status;
                    public udsVoltage2 _charging_vol;
                    public udsCurrent_100mA _charging_current;
                    public udsTime3 _charging_time_used;
                    public udsTime3 _charging_time_left;

                };

                /// <summary>
                /// Pairs the charge and discharge diagnosis commands with one
                /// chargeDischargeDiagnosis that update refreshes in place.
                /// </summary>
                public class chargeDischargeDiagnosisDataManager
                {
                    public chargeDischargeDiagnosisDataManager() { }

                    /// <summary>
                    /// Built once in the static constructor; update reads responses for exactly
                    /// these two command kinds.
                    /// </summary>
                    public static List<UDSCommandBase> localCmdList { get; private set; }
                    static chargeDischargeDiagnosisDataManager()
                    {
                        localCmdList = new List<UDSCommandBase>
                        {
                            new udsDidGetChargeDiagnosis(),
                            new udsDidGetDischargeDiagnosis()
                        };
                    }

                    /// <summary>
                    /// The charge diagnosis is read first, then the discharge diagnosis. Each
                    /// parsed list goes through the positional update of chargeDischargeDiagnosis,
                    /// so a short or empty list keeps the older values rather than clearing them.
                    /// </summary>
                    public bool update(udsCmdList cmdList)
                    {
                        var charge_data = new udsDidGetChargeDiagnosis();
                        
                        cmdList.getCommandResponse(charge_data);
                        data.update_charge(charge_data.list);

                        var discharge_data = new udsDidGetDischargeDiagnosis();
                        cmdList.getCommandResponse(discharge_data);
                        data.update_discharge(discharge_data.list);

                        return true;
                    }

                    public chargeDischargeDiagnosis data { get { return _data; } }
                    readonly chargeDischargeDiagnosis _data = new chargeDischargeDiagnosis();
                };

                /// <summary>
                /// Collects CP, CC and charger-info readings into one chargingStatusData, which
                /// getChargeStatusData hands out by reference.
                /// </summary>
                public class chargingStatusDataManager
                {
                    public chargingStatusDataManager()
                    {
                        _charger_status = new chargingStatusData();
                    }

                    /// <summary>
                    /// A snapshot of every CC enum value, taken once so that the command list and
                    /// the update loop walk the same ids in the same order.
                    /// </summary>
                    static readonly List<UDSDIDChargingCCStatus.EnumID> _charge_cc_status_enumid_list;
                    public static List<UDSCommandBase> localCmdList { get; private set; }
                    static chargingStatusDataManager()
                    {
                        _charge_cc_status_enumid_list = new List<UDSDIDChargingCCStatus.EnumID>();
                        foreach (UDSDIDChargingCCStatus.EnumID i in Enum.GetValues(typeof(UDSDIDChargingCCStatus.EnumID)))
                        {
                            _charge_cc_status_enumid_list.Add(i);
                        }

                        // CP status and charger status come first, followed by one CC status
                        // command per enum id. With three CC ids, for example, the list holds five
                        // commands.
                        localCmdList = new List<UDSCommandBase> { 
                            new UDSDIDChargingCPStatus(), 
                            new UDSDIDChargerStatus() };
                        _charge_cc_status_enumid_list.ForEach(x => { localCmdList.Add(new UDSDIDChargingCCStatus(x)); });
                    }

                    public chargingStatusData getChargeStatusData()
                    {
                        return _charger_status;
                    }

                    /// <summary>
                    /// The three reads write separate fields, so their order does not change the
                    /// result.
                    /// </summary>
                    public bool update(udsCmdList cmdList)
                    {
                        charging_cp_status_data_update(cmdList);
                        charger_status_data_update(cmdList);
                        charger_info_update(cmdList);

                        return true;
                    }

                    bool charging_cp_status_data_update(udsCmdList cmdList)
                    {
                        var cmd_charge_cp = new UDSDIDChargingCPStatus();

                        cmdList.getCommandResponse(cmd_charge_cp);

                        // PWM frequency and duty cycle both come from the same CP response object.
                        _charger_status.cp_pwm = cmd_charge_cp.getCPPwm();
                        _charger_status.cp_dutycycle = cmd_charge_cp.getCPDutyCycle();

                        return true;
                    }

                    bool charger_status_data_update(udsCmdList cmdList)
                    {
                        // Each id needs its own command instance because the CC command is
                        // parameterised by id. The resistance and voltage for that id land in the
                        // slot numbered by the enum value.
                        foreach (UDSDIDChargingCCStatus.EnumID id in _charge_cc_status_enumid_list)
                        {
                            var cmd_charge_cc = new UDSDIDChargingCCStatus(id);

                            cmdList.getCommandResponse(cmd_charge_cc);

                            _charger_status.cc_resister[(int)id] = cmd_charge_cc.getResistence();
                            _charger_status.cc_vol[(int)id] = cmd_charge_cc.getVoltage();
                        }

                        return true;
                    }

                    bool charger_info_update(udsCmdList cmdList)
                    {
                        var cmd_charge_info = new UDSDIDChargerStatus();

                        cmdList.getCommandResponse(cmd_charge_info);

                        // All nine charger fields come from one charger status response and are
                        // replaced together on every update.
                        _charger_status._charging_type = cmd_charge_info.getChargingType();
                        _charger_status._charger_protocol = cmd_charge_info.getChargerProtocol();
                        _charger_status._conn_status = cmd_charge_info.getConnectStatus();
                        _charger_status._open_status = cmd_charge_info.getOpenStatus();
                        _charger_status._online_status = cmd_charge_info.getOnlineStatus();
                        _charger_status._charging_vol = cmd_charge_info.getVoltage2();
                        _charger_status._charging_current = cmd_charge_info.getCurrent();
                        _charger_status._charging_time_used = cmd_charge_info.getTimeUsed();
                        _charger_status._charging_time_left = cmd_charge_info.getTimeLeft();

                        return true;
                    }

                    private readonly chargingStatusData _charger_status;
                };

                /// <summary>
                /// Refreshes charge socket temperatures and voltages into one
                /// chargeBaseTempretureData, which getChargeBaseData returns by reference.
                /// </summary>
                public class chargeBaseTempretureDataManager
                {
                    public chargeBaseTempretureDataManager()
                    {
                        _charge_base_data = new chargeBaseTempretureData();
                    }
                    public static List<UDSCommandBase> localCmdList { get; private set; }
                    static chargeBaseTempretureDataManager()
                    {
                        localCmdList = new List<UDSCommandBase>
                        {
                            new UDSDIDChargingBaseTempreture(),
                            new UDSDIDChargeBaseVoltage(),
                        };

                    }

                    public bool update(udsCmdList cmdList)
                    {
                        return charge_base_data_update(cmdList);
                    }

                    public chargeBaseTempretureData getChargeBaseData()
                    {
                        return _charge_base_data;
                    }

                    /// <summary>
                    /// Temperatures are read before voltages. Each array field is replaced by
                    /// whatever list the matching command returns, so its length follows the
                    /// response rather than any fixed count.
                    /// </summary>
                    bool charge_base_data_update(udsCmdList cmdList)
                    {
                        var cmd_charge_base_temp = new UDSDIDChargingBaseTempreture();

                        cmdList.getCommandResponse(cmd_charge_base_temp);

                        _charge_base_data._charg_base_temp_arr = cmd_charge_base_temp.getTempretureList();

                        var cmd_charge_base_vol = new UDSDIDChargeBaseVoltage();

                        cmdList.getCommandResponse(cmd_charge_base_vol);

                        _charge_base_data._charge_base_vol_arr = cmd_charge_base_vol.getVoltageList();

                        return true;
                    }

                    private readonly chargeBaseTempretureData _charge_base_data;
                };

                /// <summary>
                /// 电子锁 manager
                /// </summary>
                public class elecLockDataManager
                {
                    public elecLockDataManager()
                    {
                        _elec_status = new elecLockStatus();
                    }
                    /// <summary>
                    /// All lock enum values, listed once so that the command list and the update
                    /// loop share the same ids and order.
                    /// </summary>
                    static readonly List<UDSDIDElecLockStatus.EnumID> _elstatus_enumid_list;
                    public static List<UDSCommandBase> localCmdList { get; private set; }
                    static elecLockDataManager()
                    {
                        _elstatus_enumid_list = new List<UDSDIDElecLockStatus.EnumID>();
                        foreach (UDSDIDElecLockStatus.EnumID i in Enum.GetValues(typeof(UDSDIDElecLockStatus.EnumID)))
                        {
                            _elstatus_enumid_list.Add(i);
                        }

                        // The list holds one lock status command per enum id and nothing else.
                        localCmdList = new List<UDSCommandBase>();
                        foreach (UDSDIDElecLockStatus.EnumID i in _elstatus_enumid_list)
                        {
                            localCmdList.Add(new UDSDIDElecLockStatus(i));
                        }
                    }

                    public bool update(udsCmdList cmdList)
                    {
                        return elec_lock_data_update(cmdList);
                    }

                    public elecLockStatus getElecLockStatus()
                    {
                        return _elec_status;
                    }

                    /// <summary>
                    /// Each lock id gets its own command, and the parsed status is stored at the
                    /// index equal to the enum value. The lock status array inside elecLockStatus
                    /// therefore has to hold a slot for every id.
                    /// </summary>
                    bool elec_lock_data_update(udsCmdList cmdList)
                    {
                        foreach (var i in _elstatus_enumid_list)
                        {
                            var elock_status = new UDSDIDElecLockStatus(i);

                            cmdList.getCommandResponse(elock_status);

                            _elec_status._elec_lock_status[(int)i] = elock_status.getStatus();
                        }

                        return true;
                    }

                    private readonly elecLockStatus _elec_status;
                };
            }
        }
    }
}
