namespace DraroTro.BO.Atten
{
    /// <summary>ProcessStatus of a salary progress step; 3 is the status of a finished step.</summary>
    public enum Status
    {
        Saved = 3
    }
}
