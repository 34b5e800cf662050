namespace AlreRex.Areas.PayMaster
{
    /// <summary>
    /// The 1/0 flags of the masters (IsDefault, IsMendatory, ...).
    /// </summary>
    public enum YesNoEn
    {
        No = 0,
        Yes = 1
    }
}
