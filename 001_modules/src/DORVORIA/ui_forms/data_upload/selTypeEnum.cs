namespace DORVORIA.ui_forms.data_upload
{
    /// <summary>
    /// 時間範圍的有效性。
    /// </summary>
    public enum selTypeEnum
    {
        /// <summary>
        /// 上傳全部的資料。全部的資料會以從設定好的最後讀取時間直到現在時間這個區間 (a用断言保障) 上傳。
        /// </summary>
        all,
        /// <summary>
        /// 上傳全部讀取過為止的資料。全部的資料會以從設定好的最後讀取時間 (a用断言保障) 直到最後一筆讀取的時間這個區間 (a用断言保障) 上傳。
        /// </summary>
        allReadedPages,
        /// <summary>
        /// 上傳指定的時間區間。時間區間會從設定好的起始時間開始直到終了時間這個區間 (a用断言保障) 上傳。
        /// </summary>
        timeSelection
    }
}
