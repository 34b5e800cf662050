namespace SpinePayCommon.BO
{
    /// <summary>One row of the TemplateMaster table: the templates a module prints and mails with.</summary>
    public class TemplateMaster
    {
        public string DataTemplateName { get; set; }
        public string EmailTemplate { get; set; }
        public bool IsPassReq { get; set; }
        public string PasswordPattern { get; set; }
    }
}
