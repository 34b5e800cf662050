using System;

namespace SpinePayCommon.BO
{
    /// <summary>
    /// One row of the UserLog table: what a user did (ActionId) on a page (ModuleId), when, and a
    /// remark. ActionId holds one of the values of UserLogMode.
    /// </summary>
    public class UserLog
    {
        /// <summary>The action logged. Names that differ only in case share a value.</summary>
        public enum UserLogMode
        {
            Add = 1,
            ADD = Add,
            New = Add,
            NEW = Add,
            Edit = 2,
            EDIT = Edit,
            Delete = 3,
            DELETE = Delete,
            View = 4,
            VIEW = View,
            Import = 5,
            IMPORT = Import,
            Copy = 6,
            COPY = Copy,
            Process = 7,
            AddNew = 8,
            Added = 9,
            AddFromSalary = 10,
            ApprovalAdd = 11,
            BulkUpdate = 12,
            DeleteOld = 13,
            Deleted = 14,
            Edited = 15,
            ImportFailed = 16,
            Insert = 17,
            Modify = 18,
            PushGratuity = 19,
            Select = 20,
            Update = 21,
            Upload = 22,
            UploadExcelSheet = 23
        }

        public enum en_Action
        {
            Save = UserLogMode.Add
        }

        public enum ActionType
        {
            Save = UserLogMode.Add
        }

        public enum eActionType
        {
            Inserted = UserLogMode.Add,
            Updated = UserLogMode.Edit
        }

        public enum OTypeNo_Action
        {
            Process = UserLogMode.Process
        }

        public int ActionId { get; set; }
        public int? emp_code_log { get; set; }
        public int EntryBy { get; set; }
        public DateTime EntryTime { get; set; }
        public string IPAddress { get; set; }
        public int LogId { get; set; }
        public string ModuleId { get; set; }
        public string Remarks { get; set; }
        public int UserId { get; set; }
    }
}
