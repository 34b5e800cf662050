/*
 * Data holder for a slab group with its id, name and description. It carries the grades and states
 * both as id strings and as lists, and keeps Old-prefixed grade ids, state ids and mnth_year
 * beside the current ones.
 */
using System.Collections.Generic;

namespace DraroTro.BO.Salary
{
    public class SlabGroupMaster
    {
        public string GradeIds { get; set; }
        public string OldGradeIds { get; set; }
        public string OldStateIds { get; set; }
        public int Oldmnth_year { get; set; }
        public string SlabGroupDesc { get; set; }
        public int SlabGroupId { get; set; }
        public string SlabGroupName { get; set; }
        public string StateIds { get; set; }
        public string for_col { get; set; }
        /// <summary>
        /// The three lists are not initialised and stay null until assigned.
        /// </summary>
        public List<Grade> lstGrade { get; set; }
        public List<SlabMast> lstSlabMast { get; set; }
        public List<State> lstState { get; set; }
        public int mnth { get; set; }
        public int mnth_year { get; set; }
        public SingleSelection objSingleSelection { get; set; }
        public int year { get; set; }
    }
}
