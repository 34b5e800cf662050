namespace SpinePayCommon.BO
{
    /// <summary>A menu item of the application, as the session key "App_Mnu" holds them.</summary>
    public class MenuInfo
    {
        public int MenuId { get; set; }
        public string menu_action { get; set; }
        public string menu_area { get; set; }
        public string menu_contrl { get; set; }
        public string menu_para { get; set; }
        public string MenuName { get; set; }
    }
}
