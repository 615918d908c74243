namespace models
{
    /// <summary>
    /// 代表每一顆的建模結果。
    /// </summary>
    public enum profileEstablishState
    {
        /// <summary>
        /// 建成了，而且無風險(?)。
        /// </summary>
        yes,
        /// <summary>
        /// 假建成，這代表該電容的已經建模量常過多，雖然有超出判斷值，但可有微量充放電來提升建模量。
        /// </summary>
        fake,
        /// <summary>
        /// 建模失敗因為超出判斷值。這個顆被判別為不能再使用，應該定期維護或進行更換。
        /// </summary>
        no,
        /// <summary>
        /// 無法判別。因為勢能較低，而無法得知真正勢能
        /// </summary>
        lrFail
    }
}
