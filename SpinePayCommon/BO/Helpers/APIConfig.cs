namespace SpinePayCommon.BO.Helpers
{
    /// <summary>
    /// The attendance API address and its query parameters, as the appSettings "API1:URL" and
    /// "API1:Param1".."API1:Param7" hold them ("name=value").
    /// </summary>
    public class APIConfig
    {
        public string Month { get; set; }
        public string ParameterName1 { get; set; }
        public string ParameterName2 { get; set; }
        public string ParameterName3 { get; set; }
        public string ParameterName4 { get; set; }
        public string ParameterName5 { get; set; }
        public string ParameterValue1 { get; set; }
        public string ParameterValue2 { get; set; }
        public string ParameterValue3 { get; set; }
        public string ParameterValue4 { get; set; }
        public string ParameterValue5 { get; set; }
        public string URL { get; set; }
        public string Year { get; set; }
    }
}
