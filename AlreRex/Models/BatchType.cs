namespace AlreRex.Models
{
    /// <summary>
    /// What a salary batch is for, as BatchMast.BatchFor stores it (the supplementary screens
    /// list and create their batches with SUPPT, the value SuplimenManager saves them with).
    /// </summary>
    public enum BatchType : byte
    {
        SUPPT = 1
    }
}
