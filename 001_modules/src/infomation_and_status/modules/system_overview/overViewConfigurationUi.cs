/*
 * Shows the configured battery ratings in a table titled with the SYSTEM_CONFIG text: type, rated
 * capacity, currents and voltage, series and parallel counts, temperature sensor count, and
 * initial SOC and SOH. The constructor turns the battery type enum into a list of numeric codes
 * paired with localized names. update reads the basic battery info from systemOverViewDataManager,
 * writes each rating into its row, resolves the type code through that list and then refreshes the
 * table. setup builds the rows and must run before update.
 */
namespace infomation_and_status.modules.system_overview
{
    using ControlLibs;
    using infomation_and_status.modules.bms_diagsis.uiprocess;
    using models.can_monitor;
    using models.individual_model;
    using support.enumextension;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;
    using uds_comm;

    public class overViewConfigurationUi : ISUIProcess_EnumBase
    {
        /// <summary>
        /// Pairs of a raw battery type code and its localized name, built once in the constructor
        /// and searched by update.
        /// </summary>
        protected readonly List<KeyValuePair<int, string>> _battery_type_enum_list;
        protected Control             _parent;
        //-----------------------------------------------------------------------------------------------------------------//
        enum BatteryTypeEnum : byte                    
        {                                              
            /// <summary>
            /// These values are compared directly with the type code in the battery info, so they
            /// must keep these numbers; 0xFF is the catch-all other type.
            /// </summary>
            [Description("LEAD_ACID_BATTERY")             ] type1 = 0x01,
            [Description("NICKEL_METAL_HYDRIDE_VATTERY")  ] type2 = 0x02,
            [Description("LITHIUM_IRON_PHOSPHATE_BATTERY")] type3 = 0x03,
            [Description("LITHIUM_MANGANATE_BATTERY")      ] type4 = 0x04,
            [Description("LITHIUM_COBALTATE_BATTERY")      ] type5 = 0x05,
            [Description("TERNARY_MATERIAL")               ] type6 = 0x06,
            [Description("PPLYMER_LITHIUM_ION_BATTERY")    ] type7 = 0x07,
            [Description("LITHIUM_TITANNATE_BATTERY")      ] type8 = 0x08,
            [Description("OTHER_BATTERY_TYPE")             ] type9 = 0xFF,
        }
        //-----------------------------------------------------------------------------------------------------------------//
        enum enumId : int                     
        {                                     
            /// <summary>
            /// The explicit values are the _list indexes used in update, so they must stay
            /// consecutive from 0 and in the order list_setup builds.
            /// </summary>
            [Description("BATTERY_TYPE")          ]   battery_type    = 0,
            [Description("RATED_CAPACITY")        ]   rated_capacity  = 1,
            [Description("RATED_CURRENT")         ]   rated_current   = 2,
            [Description("RATED_TOTAL_VOLTAGE")   ]   rated_voltage_all = 3,
            [Description("RATED_FAST_CHARGE_CURRENT")]    rated_charge_current_fast = 4,
            [Description("RATED_SLOW_CHARGE_CURRENT")]   rated_charge_current_slow = 5,
            [Description("BATTERYS_NUM")           ]   serial_num      = 6,
            [Description("BATTERYS_PIPE_NUM")     ]   parallel_num    = 7,
            [Description("TEMPERATURE_SENSE_NUMBER")]   tempreture_num  = 8,
            [Description("INITIALIZATION_SOC"    )]   init_soc       = 9 ,
            [Description("INITIALIZATION_SOH"    )]   init_soh       = 10,
        }
        //-----------------------------------------------------------------------------------------------------------------//
        public overViewConfigurationUi()
        {
            _battery_type_enum_list = new List<KeyValuePair<int, string>>();
            foreach (var item in EnumExtension.ToList<BatteryTypeEnum>())
            {
                // The key is cast back through the enum to its byte code, so type3 is stored as 3
                // and type9 as 255.
                var code = (byte)(BatteryTypeEnum)item.Key;
                // Names are localized once here and keep the culture that is active at
                // construction.
                _battery_type_enum_list.Add(new KeyValuePair<int, string>(code, Common.ResourceCulture.GetString(item.Value)));
            }
        }
        public override void setup(Control parent, ISUIProcess_Base prev)
        {
            list_setup<enumId>(); // 构造list

            _parent = parent;
            _margin_left = 20;
            _margin_right= 45;
            // Unlike the charger and system state panels, this table is placed directly on the
            // parent with no host panel.
            table_setup(parent, 4);

            _table.Text = Common.ResourceCulture.GetString("SYSTEM_CONFIG");
            _table.BackColor = parent.BackColor;
            _table.Margin = new Padding(_margin_left, _table.Margin.Top, _table.Margin.Right, 10);
        }

        public void update(systemOverViewDataManager dataMgr)
        {
            var basicInfomation = dataMgr.getBatterryBasicInfo().basicInfo;
            _list[(int)enumId.rated_capacity             ].Value = basicInfomation._capacity     .ValueString;
            _list[(int)enumId.rated_current              ].Value = bms_diagsis.uiprocess.util.filterI18n(basicInfomation._rated_current  .ValueString);
            // Rated voltage and initial SOC and SOH use ValueString2, and the three current
            // ratings pass through filterI18n; the other rows show ValueString as is.
            _list[(int)enumId.rated_voltage_all          ].Value = basicInfomation._rated_voltage.ValueString2;
            _list[(int)enumId.rated_charge_current_fast  ].Value = bms_diagsis.uiprocess.util.filterI18n(basicInfomation._rated_fast_current.ValueString);
            _list[(int)enumId.rated_charge_current_slow  ].Value = bms_diagsis.uiprocess.util.filterI18n(basicInfomation._rated_slow_current.ValueString);
            _list[(int)enumId.serial_num                 ].Value = basicInfomation._serial_num.ValueString;
            _list[(int)enumId.parallel_num               ].Value = basicInfomation._parallel_num.ValueString;
            _list[(int)enumId.tempreture_num             ].Value = basicInfomation._tempreture_num.ValueString;
            _list[(int)enumId.init_soc                   ].Value = basicInfomation._init_soc.ValueString2;
            _list[(int)enumId.init_soh                   ].Value = basicInfomation._init_soh.ValueString2;
            // An available type code is looked up in the list. For example, 0x03 shows the lithium
            // iron phosphate name, 0xFF shows the other-type name, and 0x09 has no entry, so it
            // falls through to UNKNOW_TYPE.
            if (basicInfomation._type.isDataNa == false)
            {
                var isExisted = false;
                // The value is narrowed to a byte before the comparison, to match the byte codes
                // stored in the list.
                var type = (byte)basicInfomation._type.value;
                foreach (var item in _battery_type_enum_list)
                {
                    if (item.Key == type)
                    {
                        _list[(int)enumId.battery_type].Value = item.Value;
                        isExisted = true;
                        break;
                    }
                }

                if (false == isExisted)
                {
                    _list[(int)enumId.battery_type].Value = Common.ResourceCulture.GetString("UNKNOW_TYPE");
                }
            }
            else
            {
                // When the data is unavailable, the row shows the data object's own ToString text
                // instead of a type name.
                _list[(int)enumId.battery_type].Value = basicInfomation._type.ToString();
            }
            table_content_update();
        }
    }
}
