namespace SpinePayCommon.BO
{
    /// <summary>
    /// One user of the application (the UA_UserMaster table): login name, password (stored with
    /// GlobalFunctions.SpineEncrypt), the employee it is mapped to, its mail addresses and mobile.
    /// </summary>
    public class UserSpine
    {
        public string Checker_Email_Id { get; set; }
        public string Email { get; set; }
        public bool isChangePassword { get; set; }
        public int IsOTPAuth { get; set; }
        public string Mobile { get; set; }
        public DraroTro.BO.SingleSelection objSingleSelection { get; set; }
        public UserPassPolicy objUserPassPolicy { get; set; }
        public string OldUserPass { get; set; }
        public string Reviewer_Email_Id { get; set; }
        public string SD { get; set; }
        public int Sngl_EmployeeID { get; set; }
        public int UserId { get; set; }
        public string UserMapCode { get; set; }
        public int UserMapId { get; set; }
        public string UserName { get; set; }
        public string UserPass { get; set; }
    }
}
