namespace SpinePayCommon.BO.Helpers
{
    /// <summary>A work shift (the ShiftMaster table).</summary>
    public class Shifts
    {
        public string ShiftCode { get; set; }
        public int ShiftId { get; set; }
    }
}
