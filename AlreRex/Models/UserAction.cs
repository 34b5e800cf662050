namespace AlreRex.Models
{
    /// <summary>
    /// What the user does on a menu. MenuAccessFilter checks Add to Print against the group's
    /// rights (values 0 to 4, as its constants and OnActionFilter's "value|menuId|action" entries
    /// give them); Export is written to the user log.
    /// </summary>
    public enum UserAction
    {
        Add = 0,
        Edit = 1,
        Delete = 2,
        View = 3,
        Print = 4,
        Export = 5
    }
}
