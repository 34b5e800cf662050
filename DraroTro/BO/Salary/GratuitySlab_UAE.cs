/*
 * Describes one gratuity slab set: contract and exit types as bytes with their names, country and
 * grade ids with names, the slab id, a column code and the SlabMast_UAE rows.
 */
using System.Collections.Generic;

namespace DraroTro.BO.Salary
{
    public class GratuitySlab_UAE
    {
        public byte ContractType { get; set; }
        public string ContractTypeName { get; set; }
        public int CountryId { get; set; }
        public string CountryIdName { get; set; }
        public byte ExitType { get; set; }
        public string ExitTypeName { get; set; }
        public string Grade { get; set; }
        public int GradeId { get; set; }
        public int SlabID { get; set; }
        public string col_code { get; set; }
        /// <summary>
        /// lstSlabMast has no initializer and stays null until assigned, while objSingleSelection
        /// starts as a new SingleSelection.
        /// </summary>
        public List<SlabMast_UAE> lstSlabMast { get; set; }
        public SingleSelection objSingleSelection { get; set; } = new SingleSelection();
    }
}
