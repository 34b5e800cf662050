namespace DraroTro.BO.Salary
{
    /// <summary>The master a proportionate summary is kept for (PropSummary.MasterType).</summary>
    public enum MasterTypeName
    {
        grade = 1,
        branch = 2,
        dept = 3,
        divisionname = 4,
        groupname = 5,
        unitname = 6,
        categoryname = 7
    }
}
