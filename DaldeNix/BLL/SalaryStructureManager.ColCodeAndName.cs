/*
 * Holds a salary column's code and name as a pair of generic types, set by the constructor and
 * still writable through its two properties.
 */
namespace DaldeNix.BLL
{
    public partial class SalaryStructureManager
    {
        /// <summary>A salary column's code and name (GetMultipleStructImportCol).</summary>
        private class ColCodeAndName<TCode, TName>
        {
            public ColCodeAndName(TCode col_code, TName col_name)
            {
                this.col_code = col_code;
                this.col_name = col_name;
            }

            public TCode col_code { get; set; }
            public TName col_name { get; set; }
        }
    }
}
