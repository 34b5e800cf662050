namespace SpinePayCommon.BO
{
    /// <summary>
    /// The signed-in user, kept in the session. CompanyCode holds the company code encrypted with
    /// GlobalFunctions.SpineEncrypt; the managers decrypt it to name the connection string.
    /// </summary>
    public class SpineUserIdentity
    {
        public string AvoidMenuList { get; set; }
        public string CompanyCode { get; set; }
        public string GradeAllowList { get; set; }
        public string IPAddress { get; set; }
        public int UserId { get; set; }
        public string UserKey { get; set; }
        public int UserMapId { get; set; }
        public string UserName { get; set; }
    }
}
