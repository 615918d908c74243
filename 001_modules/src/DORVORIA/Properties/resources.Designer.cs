namespace DORVORIA.Properties {
    using System;
    
    
    /// <summary>
    ///   一個用於查詢當地語系化字串等的的強類型資源類別。
    /// </summary>
    // 此類別是自動利用 ResGen 或 Visual Studio 這類工具透過
    // 類似 StronglyTypedResourceBuilder 的工具所產生的
    // 類別 (類別) 而產生的。若要加入或移除成員，請編輯您的 .ResX 檔，
    // 然後重新執行 ResGen (使用 /str 選項)，或是重建 VS 專案。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   傳回這個類別所使用中的快取 ResourceManager 執行個體。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DORVORIA.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   覆寫目前執行緒的 CurrentUICulture 屬性，對象是
        ///   使用這個強類型資源類別的所有資源查閱。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   查詢類似 System.Drawing.Bitmap 的 Bitmap 類型的當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap accu_battery {
            get {
                object obj = ResourceManager.GetObject("accu_battery", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   查詢類似 (圖示) 的 System.Drawing.Icon 類型的當地語系化資源。
        /// </summary>
        internal static System.Drawing.Icon accu_battery_ico {
            get {
                object obj = ResourceManager.GetObject("accu_battery_ico", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   查詢類似 System.Drawing.Bitmap 的 Bitmap 類型的當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap accu_battery1 {
            get {
                object obj = ResourceManager.GetObject("accu_battery1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   查詢類似 TCP連接到CAN盒失敗，請檢查網路是設定是否正確。 的當地語系化資源。
        /// </summary>
        internal static string CAN_OPEN_FAIL_MESSAGE {
            get {
                return ResourceManager.GetString("CAN_OPEN_FAIL_MESSAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 (圖示) 的 System.Drawing.Icon 類型的當地語系化資源。
        /// </summary>
        internal static System.Drawing.Icon cropped_lime_energe {
            get {
                object obj = ResourceManager.GetObject("cropped_lime_energe", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   查詢類似 System.Drawing.Bitmap 的 Bitmap 類型的當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap cropped_lime_energe1 {
            get {
                object obj = ResourceManager.GetObject("cropped_lime_energe1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   查詢類似 System.Drawing.Bitmap 的 Bitmap 類型的當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap energy {
            get {
                object obj = ResourceManager.GetObject("energy", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   查詢類似 (圖示) 的 System.Drawing.Icon 類型的當地語系化資源。
        /// </summary>
        internal static System.Drawing.Icon energy_ico {
            get {
                object obj = ResourceManager.GetObject("energy_ico", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   查詢類似 factorycalibration.json 的 System.String 類型的當地語系化資源。
        /// </summary>
        internal static string ParameterCalibrationJsonFile {
            get {
                return ResourceManager.GetString("ParameterCalibrationJsonFile", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 Battery management system factory calibration tool 的 System.String 類型的當地語系化資源。
        /// </summary>
        internal static string PRODULT_NAME
        {
            get
            {
                return ResourceManager.GetString("PRODULT_NAME", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 (圖示) 的 System.Drawing.Icon 類型的當地語系化資源。
        /// </summary>
        internal static System.Drawing.Icon peltelio_5c {
            get {
                object obj = ResourceManager.GetObject("peltelio_5c", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   查詢類似 System.Drawing.Bitmap 的 Bitmap 類型的當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap peltelio_5c1 {
            get {
                object obj = ResourceManager.GetObject("peltelio_5c1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   查詢類似 System.Drawing.Bitmap 的 Bitmap 類型的當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap peltelio_7d {
            get {
                object obj = ResourceManager.GetObject("peltelio_7d", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   查詢類似 System.Drawing.Bitmap 的 Bitmap 類型的當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap peltelio_7d_592 {
            get {
                object obj = ResourceManager.GetObject("peltelio_7d_592", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
