namespace DaldeNix.BO
{
    /// <summary>ProcessStage of a batch in salaryprogressmast.</summary>
    public enum Salary_Process_Stage
    {
        /// <summary>The last stage of a regular process; closed with ProcessStatus 3 when done.</summary>
        Salary_Processed = 4
    }
}
