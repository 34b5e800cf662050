/*
 * Builds, in memory, the catalogue of @@ macros that report templates can use, each a MacroMaster
 * that links a macro name to the table and field it reads. The constructor keeps the caller's
 * identity and decrypts its company code into a field. GetMacroList then adds entries in a fixed
 * order: salary allowance, deduction and variable columns, per-day columns with Prev-prefixed
 * twins, optional header filters, a serial number and per-day OldDaType columns. Which salary
 * blocks appear depends on the flags passed in, and the header filters depend on a country code in
 * a static filter.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using Microsoft.VisualBasic;
using DraroTro.BLL;

namespace DaldeNix.BLL.ReportWriter
{
    public partial class XLBuilderManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.XLBuilderManager";
        SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity = null;
        string ErrorMsg = "";
        int retVal = 0;
        string mCompanyCode = string.Empty;


        /// <summary>
        /// Punctuation, whitespace and symbol characters, in this order, for splitting text into
        /// tokens.
        /// </summary>
        char[] charSeparator = new char[] { ',',' ' ,'.' ,':' ,'-' ,'+' ,'%', '^' ,'*' ,'{' ,'}' ,'[' ,']' ,'(' ,')' ,'#' ,'\\' ,'\t' ,'$' ,'&','\n' };
       
            
            public XLBuilderManager(SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The identity carries the company code in encrypted form, so it is decrypted once
            // here with a hash key from the global helpers rather than on every use.
            mCompanyCode = SylaTec.GlobalFunctions.SpineDecrypt(SylaTec.GlobalFunctions.getHashKey(SylaTec.GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);

        }

        /// <summary>
        /// Returns the macros for the given flags, or null when an exception is raised while
        /// building the list, so callers must check for null before using the result.
        /// </summary>
        public List<SpinePayCommon.BO.MacroMaster> GetMacroList(bool includeSalary,bool includeStructure,bool includeAttendence,bool includeFNF)
        {
            try
            {
                List<SpinePayCommon.BO.MacroMaster> Data = new List<SpinePayCommon.BO.MacroMaster>();

                // Either flag adds the allowance, deduction and variable blocks. includeSalary
                // alone also adds @@SalaryMonth, so the block holds 643 entries with includeSalary
                // and 642 with includeStructure only.
                if (includeStructure || includeSalary)
                {
                    for (int i = 1; i <= 60; i++)
                    {
                        Data.Add(new SpinePayCommon.BO.MacroMaster { FieldName = "a"+i.ToString(), MacroName = "@@a" + i.ToString(), TabName="ALLOWSAL", FieldAlias = "Details", ColType = "SALARY", FieldTypeId=11 });
                        // The _AmtInWords twin points at the same column as the numeric macro
                        // above but sets no FieldTypeId, so it is not marked with the numeric type
                        // 11.
                        Data.Add(new SpinePayCommon.BO.MacroMaster { FieldName = "a" + i.ToString(), MacroName = "@@a" + i.ToString() + "_AmtInWords", TabName = "ALLOWSAL", FieldAlias = "Details", ColType = "SALARY" });                        
                    }
                    Data.Add(new SpinePayCommon.BO.MacroMaster { FieldName = "NETPAID", TabName = "ALLOWSAL", FieldAlias = "Details", MacroName = "@@NetPay", ColType = "SALARY", FieldTypeId = 11 });
                    Data.Add(new SpinePayCommon.BO.MacroMaster { FieldName = "net_sal", TabName = "ALLOWSAL", FieldAlias = "Details", MacroName = "@@NetSalary", ColType = "SALARY", FieldTypeId = 11 });
                    if (includeSalary)
                    {                        
                        // The salary month is read from the paidin column of DAYSSAL and carries
                        // type 14 with the caption mnth_year, unlike the numeric salary fields.
                        Data.Add(new SpinePayCommon.BO.MacroMaster { FieldName = "paidin", TabName = "DAYSSAL", FieldAlias = "Details", MacroName = "@@SalaryMonth",FieldTypeId=14,FieldCaption="mnth_year" }); 
                    }
                    for (int i = 1; i <= 60; i++)
                    {
                        Data.Add(new SpinePayCommon.BO.MacroMaster { FieldName = "d" + i.ToString(), MacroName = "@@d" + i.ToString(), TabName = "DEDSAL", FieldAlias = "Details", ColType = "SALARY", FieldTypeId = 11 });
                        Data.Add(new SpinePayCommon.BO.MacroMaster {FieldName="d" + i.ToString(), MacroName = "@@d" + i.ToString() + "_AmtInWords", TabName = "DEDSAL", FieldAlias = "Details", ColType = "SALARY" });
                    }
                    // Variable columns run to 200 (v1 to v200), against 60 each for allowances and
                    // deductions. Every column adds two entries, which gives 400 here.
                    for (int i = 1; i <= 200; i++)
                    {
                        Data.Add(new SpinePayCommon.BO.MacroMaster { FieldName = "v" + i.ToString(), MacroName = "@@v" + i.ToString(), TabName = "VARSAL", FieldAlias = "Details", ColType = "SALARY",FieldTypeId = 11 });
                        Data.Add(new SpinePayCommon.BO.MacroMaster { FieldName = "v" + i.ToString(),MacroName = "@@v" + i.ToString() + "_AmtInWords", TabName = "VARSAL", FieldAlias = "Details", ColType = "SALARY" });
                    }
                }
                // From here on, entries are added whatever the flags are. Each covers one day 1 to
                // 31 and has no TabName. For example, day 5 gives @@dtype_5 and @@Prevdtype_5, and
                // both read the dtype field.
                for (int i = 1; i <= 31; i++)
                {
                    Data.Add(new SpinePayCommon.BO.MacroMaster {FieldName="dtype", MacroName = "@@dtype_" + i.ToString(), FieldAlias = "Details", ColType = "SALARY",FieldTypeId=11});
                    Data.Add(new SpinePayCommon.BO.MacroMaster {FieldName="dtype", MacroName = "@@Prevdtype_" + i.ToString(), FieldAlias = "Details", ColType = "SALARY", FieldTypeId = 11 });
                }
                // Ten attendance fields AT1 to AT10, each with 31 days and a Prev twin, add 620
                // entries. The AF loop below adds another 620 in the same pattern.
                for (int j = 1; j <= 10 ; j++)
                {
                    for (int i = 1; i <= 31; i++)
                    {
                        Data.Add(new SpinePayCommon.BO.MacroMaster {FieldName="AT"+j.ToString(), MacroName = "@@AT" + j.ToString() + "_" + i.ToString(), FieldAlias = "Details", ColType = "SALARY", FieldTypeId = 11 });
                        Data.Add(new SpinePayCommon.BO.MacroMaster {FieldName="AT"+j.ToString(), MacroName = "@@PrevAT" + j.ToString() + "_" + i.ToString(), FieldAlias = "Details", ColType = "SALARY", FieldTypeId = 11 });
                    }
                }
                for (int k = 1; k <= 10; k++)
                {
                    for (int i = 1; i <= 31; i++)
                    {
                        Data.Add(new SpinePayCommon.BO.MacroMaster {FieldName="AF"+k.ToString(), MacroName = "@@AF" + k.ToString() + "_" + i.ToString(), FieldAlias = "Details", ColType = "SALARY", FieldTypeId = 11 });
                        Data.Add(new SpinePayCommon.BO.MacroMaster { FieldName = "AF" + k.ToString(), MacroName = "@@PrevAF" + k.ToString() + "_" + i.ToString(), FieldAlias = "Details", ColType = "SALARY", FieldTypeId = 11 });
                    }
                }
                // For this country code only, an ID field from EmpInfo_Int and eight filter macros
                // with the Header alias are added. None of the eight has a FieldName or TabName.
                if (SpineDBHelper.SpinePayFilters.CountryCode == "974")
                {
                    Data.Add(new SpinePayCommon.BO.MacroMaster { MacroName = "@@EmiratesId_UAE", TabName = "EmpInfo_Int", FieldName = "EmiratesId_UAE", FieldCaption = "EmiratesId_UAE", FieldAlias = "Details" });
                    Data.Add(new SpinePayCommon.BO.MacroMaster { MacroName = "@@GradeFilter", FieldAlias = "Header" });
                    Data.Add(new SpinePayCommon.BO.MacroMaster { MacroName = "@@BranchFilter", FieldAlias = "Header" });
                    Data.Add(new SpinePayCommon.BO.MacroMaster { MacroName = "@@DepartmentFilter", FieldAlias = "Header" });
                    Data.Add(new SpinePayCommon.BO.MacroMaster { MacroName = "@@DesignationFilter", FieldAlias = "Header" });
                    Data.Add(new SpinePayCommon.BO.MacroMaster { MacroName = "@@DivisionFilter", FieldAlias = "Header" });
                    Data.Add(new SpinePayCommon.BO.MacroMaster { MacroName = "@@UnitFilter", FieldAlias = "Header" });
                    Data.Add(new SpinePayCommon.BO.MacroMaster { MacroName = "@@CategoryFilter", FieldAlias = "Header" });
                    Data.Add(new SpinePayCommon.BO.MacroMaster { MacroName = "@@ProjectFilter", FieldAlias = "Header" });
                }                
                // The serial-number macro has no source field or table.
                Data.Add(new SpinePayCommon.BO.MacroMaster { MacroName = "@@SRNo", FieldAlias = "Details" });
                // Each day adds four entries, two current and two Prev, which gives 124 in total.
                // The flag-independent part of the list therefore always has 1427 entries, plus 9
                // for the matching country code.
                for (int j = 1; j <= 31; j++)
                {
                    Data.Add(new SpinePayCommon.BO.MacroMaster {FieldName="OldDaType1", MacroName = "@@OldDaType1_" + j.ToString(), FieldAlias = "Details", ColType = "SALARY", FieldTypeId = 11});
                    Data.Add(new SpinePayCommon.BO.MacroMaster {FieldName="OldDaType2", MacroName = "@@OldDaType2_" + j.ToString(), FieldAlias = "Details", ColType = "SALARY", FieldTypeId = 11});
                    Data.Add(new SpinePayCommon.BO.MacroMaster {FieldName="OldDaType1", MacroName = "@@PrevOldDaType1_" + j.ToString(), FieldAlias = "Details", ColType = "SALARY", FieldTypeId = 11});
                    Data.Add(new SpinePayCommon.BO.MacroMaster {FieldName="OldDaType2", MacroName = "@@PrevOldDaType2_" + j.ToString(), FieldAlias = "Details", ColType = "SALARY", FieldTypeId = 11});
                }
                return Data;
            }
            catch (Exception)
            {
                // Any failure while building is swallowed, so the caller cannot tell why the list
                // is missing.
                return null;
            }
        }


    }
}
