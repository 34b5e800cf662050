namespace SpinePayCommon.BO.ListView
{
    /// <summary>A row of the users list.</summary>
    public class UserSpineListView
    {
        public int UserId { get; set; }
        public int UserMapId { get; set; }
        public string UserName { get; set; }
    }
}
