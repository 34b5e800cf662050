namespace AlreRex.Models
{
    /// <summary>
    /// Menu ids (UA_MenuInfo.MenuId) that the controllers name instead of a number.
    /// </summary>
    public class SpineEnums
    {
        public enum MenuName
        {
            Company = 2
        }
    }

    /// <summary>
    /// Supplementary salary menus.
    /// </summary>
    public enum UserMenu
    {
        RunSupplementry = 100,
        EditSupplementry = 101,
        DeleteSupplementry = 102
    }

    /// <summary>
    /// Menus of the employee CTC group.
    /// </summary>
    public enum GroupMenuList
    {
        CTC = 110
    }

    /// <summary>
    /// Pages reached from other screens.
    /// </summary>
    public enum OtherPages
    {
        TaxProjection = 81
    }

    /// <summary>
    /// The application settings pages whose screen is chosen in the action (company, leave,
    /// masters, Form 16, password policy).
    /// </summary>
    public enum CheckMenuAccessFrom
    {
        OnActionExecuting = 200
    }
}
