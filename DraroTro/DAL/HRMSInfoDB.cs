using Microsoft.VisualBasic;
using SylaTec;
using PelriZa;
using PelriZa.Factory;
using SpinePayCommon.BO;
using DraroTro.BO;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OleDb;

namespace DraroTro.DAL
{
    /// <summary>
    /// Data access for HRMS (self-service) information.
    /// </summary>
    public class HRMSInfoDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.HRMSInfoDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        public HRMSInfoDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// The rows of an HRMS master as value (ItemVal, the id) and name (ItemText), by name, with
        /// the table and field they come from. Null on error.
        /// </summary>
        private List<EntityConstant> GetEntityList(string tabName, string idField, string nameField)
        {
            try
            {
                List<EntityConstant> objList = new List<EntityConstant>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT " + idField + " ItemVal, " + nameField + " ItemText FROM " + tabName + " ORDER BY " + nameField);

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            EntityConstant obj = new EntityConstant();
                            obj.TabName = tabName;
                            obj.FieldName = idField;
                            obj.ItemVal = Convert.ToString(dr["ItemVal"] + "");
                            obj.ItemText = Convert.ToString(dr["ItemText"] + "");
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch " + tabName + ".", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }
        }

        /// <summary>
        /// The HRMS holiday calendars (HolidayCalendarMast) as value and name. Null on error.
        /// </summary>
        public List<EntityConstant> GetHolidayCalendar()
        {
            return GetEntityList("HolidayCalendarMast", "CalendarId", "CalendarName");
        }

        /// <summary>
        /// The HRMS attendance groups (AttendanceGroupMast) as value and name. Null on error.
        /// </summary>
        public List<EntityConstant> GetAttendanceGroup()
        {
            return GetEntityList("AttendanceGroupMast", "AttGroupId", "AttGroupName");
        }

        /// <summary>
        /// The HRMS expense groups (ExpenseGroupMast) as value and name. Null on error.
        /// </summary>
        public List<EntityConstant> GetExpenseGroup()
        {
            return GetEntityList("ExpenseGroupMast", "ExpGroupId", "ExpGroupName");
        }

        /// <summary>
        /// The HRMS performance (PMS) categories (PMSCategoryMast) as value and name. Null on error.
        /// </summary>
        public List<EntityConstant> GetPMSCategory()
        {
            return GetEntityList("PMSCategoryMast", "PMSCategoryId", "PMSCategoryName");
        }

        /// <summary>
        /// The HRMS travel request groups (TravelRequestGroupMast) as value and name. Null on error.
        /// </summary>
        public List<EntityConstant> GetTravelRequestGroup()
        {
            return GetEntityList("TravelRequestGroupMast", "TravelGroupId", "TravelGroupName");
        }

        /// <summary>
        /// The HRMS request desk groups (RequestDeskGroupMast) as value and name. Null on error.
        /// </summary>
        public List<EntityConstant> GetRequestDeskGroup()
        {
            return GetEntityList("RequestDeskGroupMast", "RequestGroupId", "RequestGroupName");
        }

        /// <summary>
        /// The HRMS teams (TeamMast) as value and name. Null on error.
        /// </summary>
        public List<EntityConstant> GetTeamMast()
        {
            return GetEntityList("TeamMast", "TeamId", "TeamName");
        }

        /// <summary>
        /// The HRMS discussion groups (DiscussionGroupMast) as value and name. Null on error.
        /// </summary>
        public List<EntityConstant> GetDiscussionGroup()
        {
            return GetEntityList("DiscussionGroupMast", "DiscussionGroupId", "DiscussionGroupName");
        }

        /// <summary>
        /// The HRMS training groups (TrainingGroupMast) as value and name. Null on error.
        /// </summary>
        public List<EntityConstant> GetTrainingGroup()
        {
            return GetEntityList("TrainingGroupMast", "TrainingGroupId", "TrainingGroupName");
        }
    }
}
