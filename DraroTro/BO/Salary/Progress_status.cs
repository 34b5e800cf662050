namespace DraroTro.BO.Salary
{
    /// <summary>
    /// SalaryProgress.ProcessStatus; the DAL writes 3 when a stage is done.
    /// </summary>
    public enum Progress_status
    {
        Yet_To_Start = 1,
        Running = 2
    }
}
