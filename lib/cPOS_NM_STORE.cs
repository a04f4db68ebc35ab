/*
 * Plain data holder with four settable string properties and no logic or validation.
 */
namespace dblib
{
    /// <summary>
    /// 門市名稱查詢
    /// </summary>
    public class cPOS_NM_STORE
    {
        public string MsgId { get; set; }
        public string NO_STORE { get; set; }
        public string NM_STORE { get; set; }
        public string KEY_TEXT { get; set; }
    }
}
