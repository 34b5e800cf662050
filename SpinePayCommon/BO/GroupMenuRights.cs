namespace SpinePayCommon.BO
{
    /// <summary>The rights of the user's group on a menu, as the session key "App_GrpMnuRights" holds them.</summary>
    public class GroupMenuRights
    {
        public MenuInfo objMenuInfo { get; set; }
        public int AllowAdd { get; set; }
        public int AllowDel { get; set; }
        public int AllowEdit { get; set; }
        public int AllowPrint { get; set; }
        public int AllowView { get; set; }
    }
}
