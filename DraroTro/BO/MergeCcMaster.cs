/*
 * Names a merge target master by name and id, and lists the masters that can merge into it as a
 * name-to-id dictionary and an id list, plus a TablesData list.
 */
using System.Collections.Generic;

namespace DraroTro.BO
{
    public class MergeCcMaster
    {
        public string MergeMasterName { get; set; }
        public int MergeMasterId { get; set; }
        /// <summary>
        /// None of the three collections is initialized here; each is null until assigned.
        /// </summary>
        public Dictionary<string, int> MergableMasters { get; set; }
        public List<int> MergableMasterIds { get; set; }
        public List<TablesData> TableNameList { get; set; }
    }
}
