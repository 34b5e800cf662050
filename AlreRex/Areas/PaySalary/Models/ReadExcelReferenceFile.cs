namespace AlreRex.Areas.PaySalary.Models
{
    /// <summary>
    /// The reference file read by the file generator (FileGeneratorController names it as
    /// DTOReadExcelRefFile); no member of it is used yet.
    /// </summary>
    public class ReadExcelReferenceFile
    {
    }
}
