/*
 * Builds the data for three printed forms: a Form 11 PF declaration, a PF nominee form (Form 2)
 * and a Form F gratuity nomination. Each form method loads its form's predefined macros from the
 * macro master and keeps the ones the caller's template uses. It then asks the employee data layer
 * for the matching columns and turns each returned row into a list of macro name and value pairs.
 * Some values are HTML tables: one-character-per-cell boxes, DD/MM/YYYY boxes and tick grids from
 * the private builders, plus nominee tables built inline from the employee's nominee records. The
 * constructor decrypts the company code that the data-layer objects are built from, and the form
 * methods reassign the shared data-object fields on every call. When a form method fails, it logs
 * the error and returns null.
 */
namespace DaldeNix.BLL.Tax
{
    #region Using directives
    using System;
    using System.Data;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Text;
    using Microsoft.VisualBasic;

    using SylaTec;
    using SpinePayCommon.BO;
    using DraroTro.BO;
    using DraroTro.BLL;
    #endregion

    /// <summary>
    /// This class will handle the Business functionality for the PF declaration, PF nominee and Form F data.
    /// </summary>
    public class PFManager
    {
        #region Constants

        /// <summary>
        /// A constant carrying the namespace name for this class.
        /// Important while logging the exception.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.BLL.Tax.PFManager";
        #endregion

        #region Instance Variables

        /// <summary>
        /// The identity is kept because the per-row qualification lookup builds an
        /// EntityConstantManager from it. That lookup uses the identity itself, not the decrypted
        /// company code.
        /// </summary>
        SpineUserIdentity objSpineUserIdentity = null;
        /// <summary>
        /// Built once in the constructor and used by every query in this class. Each method passes
        /// its own filters and field list through a FilterAndFields object, so the filters given at
        /// construction do not limit those queries.
        /// </summary>
        DraroTro.DAL.EmployeeDB objEmployeeDB = null;
        /// <summary>
        /// These data-object fields start null and are assigned inside the methods that need them.
        /// A later call on the same instance overwrites whatever an earlier call left in them.
        /// </summary>
        SpinePayCommon.DAL.MacroMasterDB objMacroMasterDB = null;
        SpinePayCommon.DAL.EntityConstantDB objEntityConstantDB = null;
        DaldeNix.DAL.SalarySlipDB objSalarySlipDB = null;
        /// <summary>
        /// Plain company code set by the constructor. Each DB object created in the methods below
        /// is built from this value.
        /// </summary>
        private string mCompanyCode = string.Empty;
        /// <summary>
        /// Replaced with a new Employee at the start of the nominee and Form F methods.
        /// </summary>
        DraroTro.BO.Employee objEmp = null;

        /// <summary>
        /// Static and not readonly, so assigning it changes the value seen through every instance.
        /// </summary>
        public static string MODULENAME = "Form11 / PF Declaration";
        #endregion

        #region Constructor

        /// <summary>
        /// The caller's identity carries the company code in encrypted form. It is decrypted once
        /// here, so the rest of the class only works with the plain code.
        /// </summary>
        public PFManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The stored company code is decrypted with the shared hash key before any data
            // access. Every DB object below is built from this plain value, so it has to be set
            // before the employee data object is created.
            mCompanyCode = SylaTec.GlobalFunctions.SpineDecrypt(SylaTec.GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            // The EmployeeDB gets an empty StandardFilters here. The real filters reach each query
            // through the FilterAndFields object built in that method.
            objEmployeeDB = new DraroTro.DAL.EmployeeDB(mCompanyCode, objSpineUserIdentity, new StandardFilters());
        }
        #endregion

        /// <summary>
        /// Returns code, ticket code and name for every employee matching the filters. If the query
        /// returns no table, the list is empty, never null.
        /// </summary>
        public List<PaySlipFilter> GetPFDeclarationEmployeeList(StandardFilters objStandardFilters)
        {
            DataTable dtEmp = null;
            List<PaySlipFilter> lstpsf = new List<PaySlipFilter>();
            // Three columns are requested, and the loop below reads them back by column name.
            // Their order therefore does not matter here, unlike GetEmployeeList, which reads its
            // columns by position.
            FilterAndFields objFandfields = new FilterAndFields();
            objFandfields.Filters = objStandardFilters;
            objFandfields.PageFieldList.Add(new PageField { FieldName = "emp_code", TabName = "empinfo" });
            objFandfields.PageFieldList.Add(new PageField { FieldName = "emp_t_code", TabName = "empinfo" });
            objFandfields.PageFieldList.Add(new PageField { FieldName = "emp_name", TabName = "empinfo" });
            // The second argument is 0 here and in every other query in this class.
            dtEmp = objEmployeeDB.GetList(objFandfields, 0);
            
            if (dtEmp != null)
            {
                // Each row becomes one PaySlipFilter, in the order the query returns them. No
                // sorting or de-duplication is done here.
                foreach (DataRow item in dtEmp.Rows)
                {
                    PaySlipFilter psf = new PaySlipFilter();

                    // Convert.ToInt32 throws on a DBNull emp_code. This method has no catch block,
                    // so such an exception reaches the caller.
                    psf.EmpCode = System.Convert.ToInt32(item["emp_code"]);
                    psf.EmpTCode = System.Convert.ToString(item["emp_t_code"]);
                    psf.EmpName = System.Convert.ToString(item["emp_name"]);

                    lstpsf.Add(psf);
                }
            }

            return lstpsf;

        }

        public Dictionary<List<string>, List<SpinePayCommon.BO.MacroTemplate>> GetPFDeclarationData(StandardFilters objStandardFilters, List<SpinePayCommon.BO.MacroTemplate> lstMacro)
        {
            DataTable dtEmp = null;
            // The keys are lists, and lists compare by reference. Every entry added below
            // therefore has a distinct key, even when two keys hold equal contents, so adding
            // never collides.
            Dictionary<List<string>, List<SpinePayCommon.BO.MacroTemplate>> dictMacro = new Dictionary<List<string>, List<MacroTemplate>>();
            List<string> lstKeyValue = new List<string>();
            // Holds the sex code while the gender tick is chosen inside the row loop.
            string dtVal;

            try
            {
                FilterAndFields objFandfields = new FilterAndFields();
                objFandfields.Filters = objStandardFilters;
                // Both data objects are stored in the shared fields before use. formatData on
                // objSalarySlipDB turns each fetched raw value into the display text put into the
                // template.
                objSalarySlipDB = new DaldeNix.DAL.SalarySlipDB(this.mCompanyCode);
                objMacroMasterDB = new SpinePayCommon.DAL.MacroMasterDB(this.mCompanyCode);

                List<SpinePayCommon.BO.MacroMaster> lstMacroMaster = null;
                List<SpinePayCommon.BO.MacroTemplate> lstMacroTemplate = new List<SpinePayCommon.BO.MacroTemplate>();
                List<SpinePayCommon.BO.MacroMaster> lstMacroDataBaseField = null;

                // to get predefined PF Declaration Data
                lstMacroMaster = this.objMacroMasterDB.GetMacroMaster("Form11_PFDeclaration", false);
                if (lstMacroMaster != null)
                {
                    // These macros are added to the caller's list when missing, compared
                    // case-insensitively. This makes sure their predefined fields are fetched even
                    // if the template does not use them. The caller's list is changed in place.
                    if (!lstMacro.Any(x => (Convert.ToString(x.MacroName ?? "").ToLower() == "@@emp_code")))
                    {
                        // Only the MacroName of this added entry matters to the FindAll step
                        // below, which keeps the master entry with the same name. MacroTabName is
                        // set but not read anywhere in this method.
                        lstMacro.Add(new MacroTemplate
                        {
                            MacroName = "@@emp_code",
                            MacroTabName = "empinfo"
                        });
                    }
                    if (!lstMacro.Any(x => (Convert.ToString(x.MacroName ?? "").ToLower() == "@@emp_t_code")))
                    {
                        lstMacro.Add(new MacroTemplate
                        {
                            MacroName = "@@emp_t_code",
                            MacroTabName = "empinfo"
                        });
                    }
                    if (!lstMacro.Any(x => (Convert.ToString(x.MacroName ?? "").ToLower() == "@@disabilitytype")))
                    {
                        // Added with the mixed-case spelling @@DisabilityType. The lower-case
                        // check above still matches it, so calling again with the same list does
                        // not add it a second time.
                        lstMacro.Add(new MacroTemplate
                        {
                            MacroName = "@@DisabilityType",
                            MacroTabName = "personaldetail"
                        });
                    }
                }

                // To get only the predefined macros used in the template
                lstMacroDataBaseField = lstMacroMaster.FindAll(delegate (SpinePayCommon.BO.MacroMaster x)
                {
                    // Keeps only the predefined macros that appear in the template. Names are
                    // compared case-insensitively, and a null name counts as "".
                    return lstMacro.Any(m => (Convert.ToString(m.MacroName ?? "").ToLower() == Convert.ToString(x.MacroName ?? "").ToLower()));
                });

                // The account number is a composite of three fields that are not template macros
                // themselves, so they are added here to be fetched. This check is case-sensitive
                // on "@@AccountNo".
                if (lstMacro.Any(x => x.MacroName == "@@AccountNo"))
                {
                    // The name uses mixed case (@@compCode). The account-number step later
                    // lower-cases names before comparing, so this spelling is still found as
                    // @@compcode.
                    lstMacroDataBaseField.Add(new MacroMaster
                    {
                        MacroName = "@@prefix",
                        FieldName = "pf_prefix",
                        TabName = "user_info"
                    });
                    lstMacroDataBaseField.Add(new MacroMaster
                    {
                        MacroName = "@@compCode",
                        FieldName = "pf_compcode",
                        TabName = "user_info"
                    });
                    // pf_empcode comes from empinfo while the prefix and company code come from
                    // user_info. All three are added to the same field list, so each returned row
                    // carries every part of the account number.
                    lstMacroDataBaseField.Add(new MacroMaster
                    {
                        MacroName = "@@pfempcode",
                        FieldName = "pf_empcode",
                        TabName = "empinfo"
                    });
                }

                // The name parts are always fetched because the @@EmpFullName table reads these
                // columns directly from the row.
                lstMacroDataBaseField.Add(new MacroMaster
                {
                    MacroName = "@@firstname",
                    FieldName = "empfirstname",
                    TabName = "empuserlogin"
                });
                lstMacroDataBaseField.Add(new MacroMaster
                {
                    MacroName = "@@middlename",
                    FieldName = "empmiddlename",
                    TabName = "empuserlogin"
                });
                lstMacroDataBaseField.Add(new MacroMaster
                {
                    MacroName = "@@lastname",
                    FieldName = "emplastname",
                    TabName = "empuserlogin"
                });

                // add predefined fields in Filter condition
                List<SpinePayCommon.BO.MacroMaster> lstMacroPredata = lstMacroDataBaseField.Where(x => x.TabName != null && x.FieldName != null).ToList();

                // Fixed macros are master entries with neither table nor field and a ColType of
                // Form11_PF. An entry with only one of table or field set is in neither list, so
                // it gets no value at all. For example, a null TabName with a set FieldName fails
                // both filters.
                List<SpinePayCommon.BO.MacroMaster> lstMacroFixedField = lstMacroDataBaseField.Where(x => x.TabName == null && x.FieldName == null && x.ColType == "Form11_PF").ToList();

                // Each database-backed macro adds its field to the query. The list is not
                // de-duplicated, so a field that appears twice in the list is requested twice.
                for (int i = 0; i < lstMacroPredata.Count; i++)
                {
                    objFandfields.PageFieldList.Add(new PageField
                    {
                        FieldName = lstMacroPredata[i].FieldName,
                        TabName = lstMacroPredata[i].TabName
                    });
                }

                // One query returns every employee matching the caller's filters, with all the
                // requested columns.
                dtEmp = objEmployeeDB.GetList(objFandfields, 0);

                // A null table leaves the dictionary empty rather than null. The caller gets an
                // empty result on success with nothing found.
                if (dtEmp != null)
                {
                    // For each row, database macros are filled first, then fixed macros, then
                    // @@AccountNo. All of them go into the same list, which is stored for this
                    // row.
                    foreach (DataRow dr in dtEmp.Rows)
                    {
                        // Every predefined macro adds one entry per row, even when its value
                        // formats to an empty string, so the template always receives a value for
                        // it. This loop also covers the first, middle and last name fields added
                        // above.
                        foreach (SpinePayCommon.BO.MacroMaster objMacroMast in lstMacroPredata)
                        {
                            // Field type 12 is taken as a date and shown as dd/MM/yyyy. A date of
                            // 01/01/1900 counts as "not set" and becomes an empty value, so a
                            // blank date in the data shows blank on the form rather than printing
                            // 1900.
                            if (objMacroMast.FieldTypeId != 12)
                            {
                                // On this path formatData gets false and 3 as its last two
                                // arguments. The nominee and Form F paths pass true and 133
                                // instead.
                                lstMacroTemplate.Add(new MacroTemplate
                                {
                                    MacroName = objMacroMast.MacroName,
                                    MacroValue = objSalarySlipDB.formatData(dr[objMacroMast.FieldName], objMacroMast.FieldTypeId, objMacroMast.FieldName, false, 3)
                                });
                            }
                            else
                            {
                                // The field is converted twice, once for the comparison and once
                                // for the output. The comparison is on the formatted text, not on
                                // the date value.
                                lstMacroTemplate.Add(new MacroTemplate
                                {
                                    MacroName = objMacroMast.MacroName,
                                    MacroValue = Convert.ToDateTime(dr[objMacroMast.FieldName]).ToString("dd/MM/yyyy") == "01/01/1900" ? string.Empty : Convert.ToDateTime(dr[objMacroMast.FieldName]).ToString("dd/MM/yyyy")
                                });
                            }
                            // This adds a second entry for @@eduqualification, holding the
                            // qualification text looked up from its stored code. When no text
                            // matches, the value is empty.
                            if (objMacroMast.MacroName.ToLower() == "@@eduqualification")
                            {
                                // A new manager and a fresh constant list are fetched for every
                                // row that has @@eduqualification. The list is not reused across
                                // rows.
                                SpinePayCommon.BLL.EntityConstantManager objEntityConstantManager;
                                objEntityConstantManager = new SpinePayCommon.BLL.EntityConstantManager(objSpineUserIdentity);
                                SpinePayCommon.BO.EntityConstant objEntConst = new EntityConstant();
                                List<EntityConstant> lstPersonalDetailInfo = objEntityConstantManager.GetList("PersonalDetail", "EduQualification");
                                // The stored code is read from the column named EduQualification,
                                // whatever FieldName the macro itself has. The query must
                                // therefore return a column with that exact name.
                                objEntConst.ItemText = lstPersonalDetailInfo
                                .Where(x => x.ItemVal == Convert.ToString(dr["EduQualification"].ToString()))
                                .Select(z => z.ItemText).FirstOrDefault();

                                // This entry has the same macro name as the formatted field value
                                // added just above. The list therefore holds two values for
                                // @@eduqualification: the formatted field value first and the
                                // looked-up text second.
                                lstMacroTemplate.Add(new MacroTemplate
                                {
                                    MacroName = objMacroMast.MacroName,
                                    MacroValue = !string.IsNullOrWhiteSpace(objEntConst.ItemText) ? objEntConst.ItemText.ToString() : ""
                                });
                            }
                        }

                        //To add fixed field data
                        if (lstMacroFixedField != null)
                        {
                            // Each fixed macro name is tested against every block below with
                            // separate if statements, but a name can match at most one block.
                            // Names are trimmed but compared case-sensitively, so @@mobile would
                            // match none of them.
                            foreach (SpinePayCommon.BO.MacroMaster macro in lstMacroFixedField)
                            {
                                // The fixed macros read columns by name from the row, so each
                                // column used here must be among the fetched fields. A missing
                                // column throws and is caught below.
                                if (Convert.ToString(macro.MacroName ?? "").Trim() == "@@EmpFullName")
                                {
                                    // The full-name table is only built when emp_name is
                                    // non-empty. This holds even when the separate first, middle
                                    // and last name columns have values.
                                    if (Convert.ToString(dr["emp_name"]) != string.Empty)
                                    {
                                        lstMacroTemplate.Add(new MacroTemplate
                                        {
                                            MacroName = macro.MacroName,
                                            MacroValue = TableBuilder(Convert.ToString(dr["emp_name"]), "EmpFullName", Convert.ToString(dr["empfirstname"]), Convert.ToString(dr["empmiddlename"]), Convert.ToString(dr["emplastname"]))
                                        });
                                    }
                                }
                                if (Convert.ToString(macro.MacroName ?? "").Trim() == "@@Father_Husband")
                                {
                                    // Only a married woman ("F" and "M") with a husband name
                                    // recorded gets the husband's name in this box. Everyone else
                                    // gets the father's name. If neither name is present, the
                                    // macro gets no value.
                                    if (Convert.ToString(dr["Husband_name"]) != string.Empty && Convert.ToString(dr["sex"]) == "F" && Convert.ToString(dr["marital_status"]) == "M")
                                    {
                                        // Husband and father names go through TableBuilder with
                                        // blank name-part arguments. Their boxes are always filled
                                        // by splitting the single name on spaces.
                                        lstMacroTemplate.Add(new MacroTemplate
                                        {
                                            MacroName = macro.MacroName,
                                            MacroValue = TableBuilder(Convert.ToString(dr["Husband_name"]), "Father_Husband", "", "", "")
                                        });
                                    }
                                    else if (Convert.ToString(dr["father_name"]) != string.Empty)
                                    {
                                        lstMacroTemplate.Add(new MacroTemplate
                                        {
                                            MacroName = macro.MacroName,
                                            MacroValue = TableBuilder(Convert.ToString(dr["father_name"]), "Father_Husband", "", "", "")
                                        });
                                    }
                                }
                                if (Convert.ToString(macro.MacroName ?? "").Trim() == "@@Mobile")
                                {
                                    // The mobile number is printed one character per cell in a
                                    // 10-cell row. For example, 919876543210 fills the cells with
                                    // 9198765432, and its last two digits are not shown.
                                    if (Convert.ToString(dr["mob_tel"]) != string.Empty)
                                    {
                                        lstMacroTemplate.Add(new MacroTemplate
                                        {
                                            MacroName = macro.MacroName,
                                            MacroValue = TableBuilder(Convert.ToString(dr["mob_tel"]), "Mobile")
                                        });
                                    }
                                }
                                if (Convert.ToString(macro.MacroName ?? "").Trim() == "@@UAN")
                                {
                                    // A 12-cell row fits a 12-digit UAN. Shorter values leave the
                                    // trailing cells blank, and longer ones are cut.
                                    if (Convert.ToString(dr["UANNO"]) != string.Empty)
                                    {
                                        lstMacroTemplate.Add(new MacroTemplate
                                        {
                                            MacroName = macro.MacroName,
                                            MacroValue = TableBuilder(Convert.ToString(dr["UANNO"]), "UANNO")
                                        });
                                    }
                                }
                                if (Convert.ToString(macro.MacroName ?? "").Trim() == "@@Email_Id")
                                {
                                    if (Convert.ToString(dr["Email"]) != string.Empty)
                                    {
                                        lstMacroTemplate.Add(new MacroTemplate
                                        {
                                            MacroName = macro.MacroName,
                                            MacroValue = TableBuilder(Convert.ToString(dr["Email"]), "Email")
                                        });
                                    }
                                }
                                if (Convert.ToString(macro.MacroName ?? "").Trim() == "@@PassportFromDate")
                                {
                                    // DBNull converts to an empty string, so a missing issue date
                                    // adds no entry at all. A stored date of 01/01/1900 still adds
                                    // an entry, but its date boxes are drawn blank.
                                    if (Convert.ToString(dr["IssuedDate"]) != string.Empty)
                                    {
                                        lstMacroTemplate.Add(new MacroTemplate
                                        {
                                            MacroName = macro.MacroName,
                                            MacroValue = PassportTableBuilder(CommonFunctions.FormatDate(Convert.ToDateTime(dr["IssuedDate"]), "dd-MM-yyyy"))
                                        });
                                    }
                                }
                                if (Convert.ToString(macro.MacroName ?? "").Trim() == "@@PassportToDate")
                                {
                                    // The expiry date follows the same rules as the issue date: no
                                    // entry when the column is empty, blank boxes for 01/01/1900.
                                    if (Convert.ToString(dr["ExpiryDate"]) != string.Empty)
                                    {
                                        lstMacroTemplate.Add(new MacroTemplate
                                        {
                                            MacroName = macro.MacroName,
                                            MacroValue = PassportTableBuilder(CommonFunctions.FormatDate(Convert.ToDateTime(dr["ExpiryDate"]), "dd-MM-yyyy"))
                                        });
                                    }
                                }
                                if (Convert.ToString(macro.MacroName ?? "").Trim() == "@@Relationship")
                                {
                                    // The Relationship ticks must agree with the name chosen for
                                    // @@Father_Husband. "N" ticks the Husband column, and "Y"
                                    // ticks the Father column. This test does not check whether a
                                    // husband name exists.
                                    if (Convert.ToString(dr["sex"]) == "F" && Convert.ToString(dr["marital_status"]) == "M")
                                    {
                                        lstMacroTemplate.Add(new MacroTemplate
                                        {
                                            MacroName = macro.MacroName,
                                            MacroValue = CheckboxTableBuilder("N", "Relationship")
                                        });
                                    }
                                    else
                                    {
                                        lstMacroTemplate.Add(new MacroTemplate
                                        {
                                            MacroName = macro.MacroName,
                                            MacroValue = CheckboxTableBuilder("Y", "Relationship")
                                        });
                                    }
                                }
                                // The sex code maps to the builder's tick codes. M passes Y
                                // (MALE), O passes No (TRANSGENDER), and any other non-empty code,
                                // such as F, passes N (FEMALE).
                                if (Convert.ToString(macro.MacroName ?? "").Trim() == "@@Gender")
                                {
                                    if (Convert.ToString(dr["sex"]) != string.Empty)
                                    {
                                        dtVal = Convert.ToString(dr["sex"]);
                                        lstMacroTemplate.Add(new MacroTemplate
                                        {
                                            MacroName = macro.MacroName,
                                            MacroValue = CheckboxTableBuilder(dtVal == "M" ? "Y" : dtVal == "O" ? "No" : "N", "Gender")
                                        });
                                    }
                                }
                                if (Convert.ToString(macro.MacroName ?? "").Trim() == "@@MaritalStatus")
                                {
                                    if (Convert.ToString(dr["marital_status"]) != string.Empty)
                                    {
                                        // A new EntityConstantDB is built and the marital status
                                        // list is fetched again for each row that has a status,
                                        // not once per call.
                                        objEntityConstantDB = new SpinePayCommon.DAL.EntityConstantDB(mCompanyCode);
                                        List<SpinePayCommon.BO.EntityConstant> lstMSTATUS = objEntityConstantDB.GetList("EMPINFO", "MARITAL_STATUS");

                                        // The stored marital status code is replaced by its
                                        // display text. If the code has no match, the value is
                                        // null.
                                        string mstatus = lstMSTATUS.Where(x => x.ItemVal == Convert.ToString(dr["marital_status"])).FirstOrDefault()?.ItemText;

                                        // Unlike most fixed macros, this value is plain text
                                        // rather than an HTML table.
                                        lstMacroTemplate.Add(new MacroTemplate
                                        {
                                            MacroName = macro.MacroName,
                                            MacroValue = mstatus
                                        });
                                    }
                                }

                                if (Convert.ToString(macro.MacroName ?? "").Trim() == "@@PFFlag")
                                {
                                    // pf_flag must convert to an integer. 1 passes Y and any other
                                    // number passes N.
                                    if (Convert.ToString(dr["pf_flag"]) != string.Empty)
                                    {
                                        lstMacroTemplate.Add(new MacroTemplate
                                        {
                                            MacroName = macro.MacroName,
                                            MacroValue = CheckboxTableBuilder(Convert.ToInt32(dr["pf_flag"]) == 1 ? "Y" : "N", "PFFlag")
                                        });
                                    }
                                }
                                if (Convert.ToString(macro.MacroName ?? "").Trim() == "@@International")
                                {
                                    // IsInternational Y ticks YES. Any other non-empty value ticks
                                    // NO, and an empty value adds no entry.
                                    if (!string.IsNullOrEmpty(Convert.ToString(dr["IsInternational"])))
                                    {
                                        lstMacroTemplate.Add(new MacroTemplate
                                        {
                                            MacroName = macro.MacroName,
                                            MacroValue = CheckboxTableBuilder(Convert.ToString(dr["IsInternational"]) == "Y" ? "Y" : "N", "International")
                                        });
                                    }
                                }
                                if (Convert.ToString(macro.MacroName ?? "").Trim() == "@@SpeciallyAbled")
                                {
                                    // This macro is plain Yes or No text, not a table, and only
                                    // the exact value Y counts as Yes.
                                    if (!string.IsNullOrEmpty(Convert.ToString(dr["Handicappe"])))
                                    {
                                        lstMacroTemplate.Add(new MacroTemplate
                                        {
                                            MacroName = macro.MacroName,
                                            MacroValue = Convert.ToString(dr["Handicappe"]) == "Y" ? "Yes" : "No"
                                        });
                                    }
                                }
                                if (Convert.ToString(macro.MacroName ?? "").Trim() == "@@Disability")
                                {
                                    // The disability type text is only filled when Handicappe is
                                    // "Y". Any other non-empty flag gives an empty value.
                                    if (!string.IsNullOrEmpty(Convert.ToString(dr["Handicappe"])))
                                    {
                                        // The disability list is fetched per row, like the marital
                                        // status list. An unmatched code gives a null value even
                                        // when Handicappe is Y.
                                        objEntityConstantDB = new SpinePayCommon.DAL.EntityConstantDB(mCompanyCode);
                                        List<SpinePayCommon.BO.EntityConstant> lstDisabilityType = objEntityConstantDB.GetList("PersonalDetail", "DisabilityType");

                                        string disability = lstDisabilityType.Where(x => x.ItemVal == Convert.ToString(dr["DisabilityType"])).FirstOrDefault()?.ItemText;

                                        lstMacroTemplate.Add(new MacroTemplate
                                        {
                                            MacroName = macro.MacroName,
                                            MacroValue = Convert.ToString(dr["Handicappe"]) == "Y" ? disability : ""
                                        });
                                    }
                                }
                                if (Convert.ToString(macro.MacroName ?? "").Trim() == "@@Country")
                                {
                                    // @@Country is added even when PF_OriginCountry is empty. In
                                    // that case INDIA is not ticked and the second cell holds
                                    // empty text.
                                    lstMacroTemplate.Add(new MacroTemplate
                                    {
                                        MacroName = macro.MacroName,
                                        MacroValue = CheckboxTableBuilder(Convert.ToString(dr["PF_OriginCountry"]) == "INDIA" ? "INDIA" : Convert.ToString(dr["PF_OriginCountry"]), "Country")
                                    });
                                }
                            }
                        }

                        // To add data for composite Macro 
                        if (lstMacroTemplate != null)
                        {
                            // lstMacroTemplate is never null here, so @@AccountNo is added for
                            // every row whether or not the template uses it. With no prefix and
                            // both codes at 0, its value is an empty string.
                            object objPF = string.Empty;
                            int compval = 0, pfEmpCode = 0;
                            // The account number is the prefix, then "/" and the company code,
                            // then "/" and the PF employee code left-padded to 5 digits. Example:
                            // prefix "ABC", compcode "123" and pfempcode "45" give
                            // "ABC/123/00045". A code that Val reads as 0 or less, including text
                            // that does not start with a number, leaves that part out.
                            objPF = Convert.ToString(lstMacroTemplate.Where(x => x.MacroName.ToLower() == "@@prefix").Select(y => y.MacroValue).FirstOrDefault());
                            // Val reads the leading number, and the company code is appended
                            // without padding. A company code stored as 00123 therefore appears as
                            // 123.
                            compval = Convert.ToInt32(Conversion.Val(lstMacroTemplate.Where(x => x.MacroName.ToLower() == "@@compcode").Select(y => y.MacroValue).FirstOrDefault()).ToString());
                            pfEmpCode = Convert.ToInt32(Conversion.Val(lstMacroTemplate.Where(x => x.MacroName.ToLower() == "@@pfempcode").Select(y => y.MacroValue).FirstOrDefault()).ToString());
                            if (compval > 0)
                            {
                                objPF = objPF + "/" + compval;
                            }
                            if (pfEmpCode > 0)
                            {
                                // PadLeft only adds zeros and never shortens. A PF employee code
                                // with more than five digits, such as 123456, is kept whole.
                                objPF = objPF + "/" + pfEmpCode.ToString().PadLeft(5, '0');
                            }

                            // To initialize composite macro
                            lstMacroTemplate.Add(new MacroTemplate()
                            {
                                MacroName = "@@AccountNo",
                                MacroValue = Convert.ToString(objPF).Trim()
                            });
                        }

                        // Every employee row is added under its own copy of the key list, with its own values.
                        dictMacro.Add(new List<string>(lstKeyValue), lstMacroTemplate);
                        // The dictionary holds a reference to the list just stored, so a new list
                        // is created for the next row instead of clearing the stored one.
                        lstMacroTemplate = new List<SpinePayCommon.BO.MacroTemplate>();
                    }
                }
            }
            catch (Exception ex)
            {
                System.Type cls = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("can not fetch PF Declaration Detail.", ex, cls
                    , SylaTec.ExceptionHandler.ExceptionType.Critical);
                // On any failure the error is logged and null is returned instead of a partial
                // dictionary. Callers must handle null.
                dictMacro = null;
            }
            return dictMacro;
        }

        /// <summary>
        /// Method to convert the macro data into tableown in html format for PF declaration
        /// </summary>
        /// <param name="MacroValue"></param>
        /// <returns></returns>
        private string TableBuilder(string MacroValue, string MacroField, string firstName = "", string middlename = "", string lastname = "")
        {
            // Returns one bordered HTML table whose rows depend on MacroField. A MacroField not
            // handled below gives a table with only the opening and closing tags.
            StringBuilder strHeader = new StringBuilder();
            // The three parts start as empty arrays, so a name with fewer words renders the
            // missing rows as blank cells.
            char[] splitOne = string.Empty.ToCharArray();
            char[] splitTwo = string.Empty.ToCharArray();
            char[] splitThree = string.Empty.ToCharArray();

            // Split on a single space always returns at least one element, so the first part is
            // always set. Example: "A B C" fills first, middle and last, while "A  B" (two spaces)
            // gives an empty middle part and "B" as the surname. A fourth word and beyond are not
            // shown.
            string[] strsplit = MacroValue.Split(' ');
            if (strsplit.Length != 0)
            {
                splitOne = strsplit[0].ToCharArray();
            }
            if (strsplit.Length > 1)
            {
                splitTwo = strsplit[1].ToCharArray();
            }
            if (strsplit.Length > 2)
            {
                splitThree = strsplit[2].ToCharArray();
            }

            strHeader.Append("<table border='1' style='width: 100 %; '>");
            // For example, with emp_name X Y, a first name column of X and blank middle and last
            // columns, the columns still win. The result is X in the first row and blank middle
            // and surname rows, because only one column has to be non-blank.
            if (MacroField == "EmpFullName")
            {
                // The separate first, middle and last name columns win whenever any of them is
                // non-blank. Only when all three are blank is the full name split on spaces.
                if (!string.IsNullOrWhiteSpace(firstName) ||
                    !string.IsNullOrWhiteSpace(middlename) ||
                    !string.IsNullOrWhiteSpace(lastname))
                {
                    // Each name row is a caption cell plus 25 character cells. Longer names are
                    // cut at 25 characters, and shorter ones are padded with blank cells.
                    strHeader.Append(CreateRow(25, firstName.ToCharArray(), "FIRST NAME"));
                    strHeader.Append(CreateRow(25, middlename.ToCharArray(), "MIDDLE NAME"));
                    strHeader.Append(CreateRow(25, lastname.ToCharArray(), "SURNAME"));
                }
                else
                {
                    strHeader.Append(CreateRow(25, splitOne, "FIRST NAME"));
                    strHeader.Append(CreateRow(25, splitTwo, "MIDDLE NAME"));
                    strHeader.Append(CreateRow(25, splitThree, "SURNAME"));
                }
            }
            // Father_Husband ignores the name-part arguments and always uses the space split of
            // MacroValue. For example, X Y Z fills the first name, middle name and surname rows
            // with X, Y and Z.
            if (MacroField == "Father_Husband")
            {
                strHeader.Append(CreateRow(25, splitOne, "FIRST NAME"));
                strHeader.Append(CreateRow(25, splitTwo, "MIDDLE NAME"));
                strHeader.Append(CreateRow(25, splitThree, "SURNAME"));
            }
            if (MacroField == "Mobile")
            {
                // The widths are fixed by the printed form: 10 cells for a mobile number and 12
                // for a UAN. Extra characters are dropped, and a value containing a space is cut
                // at the first space.
                strHeader.Append(CreateRow(10, splitOne, string.Empty));
            }
            if (MacroField == "UANNO")
            {
                strHeader.Append(CreateRow(12, splitOne, string.Empty));
            }
            if (MacroField == "Email")
            {
                // Holds the characters from the 22nd onward. For an address of 21 characters or
                // fewer it stays empty, and the second row is then all blank cells.
                List<char> lstExtraChars = new List<char>();

                // An email address spans two rows of 21 cells. Example: a 30-character address
                // fills all 21 cells of row one and 9 cells of row two. Anything past 42
                // characters is not shown.
                if (splitOne.Length > 21)
                {
                    // Copies from index 21, the 22nd character, to the end of the address.
                    for (int cnt = 21; cnt < splitOne.Length; cnt++)
                    {
                        lstExtraChars.Add(splitOne[cnt]);
                    }
                }
                // CreateRow stops at 21 cells, so passing the whole array here prints only its
                // first 21 characters.
                strHeader.Append(CreateRow(21, splitOne, string.Empty));
                // The overflow row is also capped at 21 cells, which is where the two-row limit
                // comes from.
                strHeader.Append(CreateRow(21, lstExtraChars.ToArray(), string.Empty));
            }
            strHeader.Append("</table>");
            return strHeader.ToString();
        }

        /// <summary>
        /// Method to Create Table For PAssport Date
        /// </summary>
        /// <param name="Value"></param>
        /// <returns></returns>
        private string PassportTableBuilder(string Value)
        {
            // Builds a two-row table: a caption row spanning 2, 2 and 4 columns for DD, MM and
            // YYYY, then a row of one-character cells.
            StringBuilder strHeader = new StringBuilder();
            char[] splitOne = string.Empty.ToCharArray();
            char[] splitTwo = string.Empty.ToCharArray();
            char[] splitThree = string.Empty.ToCharArray();

            // The value is expected as dd-MM-yyyy, so splitting on '-' gives parts of 2, 2 and 4
            // characters under the DD, MM and YYYY headers. 01-01-1900 is treated as "no date".
            if (Value != string.Empty && Value != "01-01-1900")
            {
                // For 05-03-2020 the parts are 05, 03 and 2020, giving two, two and four cells.
                string[] strsplit = Value.Split('-');
                splitOne = strsplit[0].ToCharArray();
                splitTwo = strsplit[1].ToCharArray();
                splitThree = strsplit[2].ToCharArray();
            }

            strHeader.Append("<table border='1' style='width:100 %;'>");
            strHeader.Append("<tr>");
            strHeader.Append("<td colspan='2'>DD</td>");
            strHeader.Append("<td colspan='2'>MM</td>");
            strHeader.Append("<td colspan='4'>YYYY</td>");
            strHeader.Append("</tr>");
            strHeader.Append("<tr>");
            if (Value != string.Empty && Value != "01-01-1900")
            {
                // One cell is written per character with no padding, so the row has as many cells
                // as the date has digits: eight for the dd-MM-yyyy layout.
                for (int i = 0; i < splitOne.Length; i++)
                {
                    strHeader.Append("<td>" + splitOne[i] + "</td>");
                }
                for (int i = 0; i < splitTwo.Length; i++)
                {
                    strHeader.Append("<td>" + splitTwo[i] + "</td>");
                }
                for (int i = 0; i < splitThree.Length; i++)
                {
                    strHeader.Append("<td>" + splitThree[i] + "</td>");
                }
            }
            else
            {
                // 8 blank cells match the 2 + 2 + 4 columns of the DD/MM/YYYY header row.
                for (int i = 0; i < 8; i++)
                {
                    strHeader.Append("<td>&nbsp;</td>");
                }
            }
            strHeader.Append("</tr>");
            strHeader.Append("</table>");
            return strHeader.ToString();
        }

        /// <summary>
        /// Method to Create a checkbox Table for the given field
        /// </summary>
        /// <param name="MacroValue"></param>
        /// <param name="MacroField"></param>
        /// <returns></returns>
        private string CheckboxTableBuilder(string MacroValue, string MacroField)
        {
            // Builds a caption row for MacroField and a second row with at most one tick. Both
            // rows come from the list overload of CreateRow.
            StringBuilder strHeader = new StringBuilder();
            // Reused for every row. Each block clears it before adding its own cells.
            List<string> lstTdData = new List<string>();

            
            strHeader.Append("<table border='1'>");

            strHeader.Append("<tr>");
            // Each caption list becomes one row of header cells, and the matching value row below
            // ticks one of them with &#10004.
            if (MacroField == "Relationship")
            {
                // To indicate the relationship of applicant with spouse
                lstTdData.Clear();
                lstTdData.Add("Father");
                lstTdData.Add("Husband");
                strHeader.Append(CreateRow(lstTdData));
            }

            if (MacroField == "Gender")
            {
                // To apply check according to the gender
                lstTdData.Clear();
                lstTdData.Add("MALE");
                lstTdData.Add("FEMALE");
                lstTdData.Add("TRANSGENDER");
                strHeader.Append(CreateRow(lstTdData));
            }

            // PFFlag and International share the YES and NO captions but differ in their answer
            // rows below.
            if (MacroField == "PFFlag" || MacroField == "International")
            {
                lstTdData.Clear();
                lstTdData.Add("YES");
                lstTdData.Add("NO");
                strHeader.Append(CreateRow(lstTdData));
            }

            if (MacroField == "Country")
            {
                lstTdData.Clear();
                lstTdData.Add("INDIA");
                lstTdData.Add("OTHER THAN INDIA (IF YES, PLEASE MENTION NAME OF THE COUNTRY)");
                strHeader.Append(CreateRow(lstTdData));
            }

            strHeader.Append("</tr>");

            strHeader.Append("<tr>");

            // The PFFlag answer row is always two blank cells, whatever value is passed in.
            if (MacroField == "PFFlag")
            {
                lstTdData.Clear();
                lstTdData.Add("&nbsp;");
                lstTdData.Add("&nbsp;");
                strHeader.Append(CreateRow(lstTdData));
            }

            // For Relationship and International, "Y" ticks the first cell, "N" ticks the second
            // and "No" leaves both blank. Any other value adds no second row.
            if (MacroField == "Relationship" || MacroField == "International")
            {
                // These are separate if statements, but a given value can match only one of them.
                if (MacroValue == "Y")
                {
                    lstTdData.Clear();
                    lstTdData.Add("&#10004");
                    lstTdData.Add("&nbsp;");
                    strHeader.Append(CreateRow(lstTdData));
                }
                if (MacroValue == "N")
                {
                    lstTdData.Clear();
                    lstTdData.Add("&nbsp;");
                    lstTdData.Add("&#10004");
                    strHeader.Append(CreateRow(lstTdData));
                }
                if (MacroValue == "No")
                {
                    lstTdData.Clear();
                    lstTdData.Add("&nbsp;");
                    lstTdData.Add("&nbsp;");
                    strHeader.Append(CreateRow(lstTdData));
                }
            }

            // Gender has three columns. "Y", "N" and "No" tick MALE, FEMALE and TRANSGENDER
            // respectively, and any other value adds no tick row.
            if (MacroField == "Gender")
            {
                if (MacroValue == "Y")
                {
                    lstTdData.Clear();
                    lstTdData.Add("&#10004");
                    lstTdData.Add("&nbsp;");
                    lstTdData.Add("&nbsp;");
                    strHeader.Append(CreateRow(lstTdData));
                }
                else if (MacroValue == "N")
                {
                    lstTdData.Clear();
                    lstTdData.Add("&nbsp;");
                    lstTdData.Add("&#10004");
                    lstTdData.Add("&nbsp;");
                    strHeader.Append(CreateRow(lstTdData));
                }
                else if (MacroValue == "No")
                {
                    lstTdData.Clear();
                    lstTdData.Add("&nbsp;");
                    lstTdData.Add("&nbsp;");
                    lstTdData.Add("&#10004");
                    strHeader.Append(CreateRow(lstTdData));
                }
            }

            if (MacroField == "Country")
            {
                // Any value other than "INDIA" is written, encoded, into the second column as the
                // country name.
                if (MacroValue == "INDIA")
                {
                    lstTdData.Clear();
                    lstTdData.Add("&#10004");
                    lstTdData.Add("&nbsp;");
                    strHeader.Append(CreateRow(lstTdData));
                }
                else
                {
                    lstTdData.Clear();
                    lstTdData.Add("&nbsp;");
                    lstTdData.Add(HtmlText(MacroValue));
                    strHeader.Append(CreateRow(lstTdData));
                }
            }
            strHeader.Append("</tr>");
            strHeader.Append("</table>");

            // An unhandled MacroField gives a table with two empty rows, because only the row tags
            // are written.
            return strHeader.ToString();
        }

        /// <summary>
        /// Wraps each string in a cell without encoding, so callers pass either fixed captions,
        /// entities such as &amp;#10004 and &amp;nbsp;, or values already encoded with HtmlText. A
        /// null list gives an empty string.
        /// </summary>
        private string CreateRow(List<string> lstData)
        {
            StringBuilder strBuilder = new StringBuilder();

            if (lstData != null)
            {
                strBuilder.Append("<tr>");
                // One cell is written per entry, in list order, with no attributes.
                foreach (string stringData in lstData)
                {
                    strBuilder.Append("<td>");
                    strBuilder.Append(stringData);
                    strBuilder.Append("</td>");
                }
                strBuilder.Append("</tr>");
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// Builds one row with an optional caption cell followed by exactly tdCount cells. Each
        /// character is upper-cased and HTML-encoded, and missing characters become &amp;nbsp;. A
        /// tdCount of zero or less returns an empty string.
        /// </summary>
        private string CreateRow(int tdCount, char[] value, string defaultCaption)
        {
            StringBuilder strRow = new StringBuilder();
            if (tdCount > 0)
            {
                strRow.Append("<tr>");
                // An empty caption means no caption cell. A Mobile row therefore has exactly 10
                // cells, while a name row has 26: one caption plus 25 characters.
                if (defaultCaption != string.Empty)
                {
                    // The caption is written as given, without encoding or upper-casing. The
                    // callers pass fixed captions such as FIRST NAME.
                    strRow.Append("<td>");
                    strRow.Append(defaultCaption);
                    strRow.Append("</td>");
                }

                // tdCount fixes the number of character cells whatever the length of the value.
                for (int cnt = 0; cnt < tdCount; cnt++)
                {
                    strRow.Append("<td>");
                    // The length is checked before indexing, so a value shorter than tdCount pads
                    // with blanks instead of reading past the array.
                    if (cnt < value.Length)
                    {
                        // Each character is upper-cased on its own using the current culture, then
                        // encoded. For example, ab& becomes the cells A, B and &amp;.
                        strRow.Append(HtmlText(value[cnt].ToString().ToUpper()));
                    }
                    else
                    {
                        strRow.Append("&nbsp;");
                    }

                    strRow.Append("</td>");
                }
                strRow.Append("</tr>");
            }
            return strRow.ToString();
        }

        /// <summary>
        /// Every database-sourced text written into the HTML goes through this encoder, so markup
        /// characters in names or addresses appear as text. A null value becomes an empty string.
        /// </summary>
        private static string HtmlText(object value)
        {
            return WebUtility.HtmlEncode(Convert.ToString(value));
        }

        /// <summary>
        /// By default only employees with pf_flag = 1 are listed, with that condition appended
        /// after the caller's extra filter. Returns null both when no rows match and on any error.
        /// </summary>
        public List<PaySlipFilter> GetEmployeeList(StandardFilters objStandardFilters, bool excludePFFlag = false)
        {
            try
            {
                List<PaySlipFilter> lstEmployeeSelect = null;
                FilterAndFields objFandfields = new FilterAndFields();

                objFandfields.Filters = objStandardFilters;
                objFandfields.PageFieldList.Add(new PageField { FieldName = "emp_code", TabName = "empinfo" });
                objFandfields.PageFieldList.Add(new PageField { FieldName = "emp_t_code", TabName = "empinfo" });
                objFandfields.PageFieldList.Add(new PageField { FieldName = "emp_name", TabName = "empinfo" });
                // For example, an extra condition of "and c" becomes "and c AND pf_flag = 1". A
                // null extra condition leaves just " AND pf_flag = 1", because concatenating null
                // gives an empty string.
                if (!excludePFFlag)
                {
                    objFandfields.ExtraFilterCondition.FilterCondition = objStandardFilters.ExtraFilterCond + " AND pf_flag = 1";
                }
                else
                {
                    objFandfields.ExtraFilterCondition.FilterCondition = objStandardFilters.ExtraFilterCond;
                }

                DataTable dtEmp = new DataTable();

                dtEmp = objEmployeeDB.GetList(objFandfields, 0);

                // The rows are copied into an array before the count check, and the loop then
                // walks that array.
                var list = from myRow in dtEmp.AsEnumerable() select myRow;
                DataRow[] dr = list.ToArray();

                if (dtEmp != null && dtEmp.Rows.Count > 0)
                {
                    lstEmployeeSelect = new List<PaySlipFilter>();
                    PaySlipFilter psfEmployeeSelect = null;

                    foreach (DataRow dataRow in dr)
                    {
                        psfEmployeeSelect = new PaySlipFilter();
                        // Columns are read by position, so this relies on the query returning
                        // emp_code, emp_t_code and emp_name in the order they were added above.
                        psfEmployeeSelect.EmpCode = Convert.ToInt32(dataRow.ItemArray[0]);
                        psfEmployeeSelect.EmpTCode = Convert.ToString(dataRow.ItemArray[1]);
                        psfEmployeeSelect.EmpName = Convert.ToString(dataRow.ItemArray[2]);
                        lstEmployeeSelect.Add(psfEmployeeSelect);
                    }
                }

                return lstEmployeeSelect;
            }
            catch (Exception ex)
            {
                // The namespace constant resolves this class's type for the log entry.
                System.Type cls = System.Type.GetType(MYNAMESPACE);

                SylaTec.ExceptionHandler.ExceptionLog("Can not get Employee list of Form2.", ex, cls
                    , SylaTec.ExceptionHandler.ExceptionType.Critical);
                return null;
            }
        }
      

        public List<SpinePayCommon.BO.MacroTemplate> GetEmpNomineeData(int EmpCode, string place, DateTime? Form2Date, bool isPrint
        , List<SpinePayCommon.BO.MacroTemplate> lstMacroTemp)
        {
            try
            {
                // The data objects here are locals, apart from objSalarySlipDB, which is later
                // stored in the shared field.
                DraroTro.DAL.EmployeeInfo.NomineeInfoDB objNomineeDB = new DraroTro.DAL.EmployeeInfo.NomineeInfoDB(mCompanyCode);

                SpinePayCommon.DAL.MacroMasterDB objMacroMasterDB = new SpinePayCommon.DAL.MacroMasterDB(mCompanyCode);

                // The macro master and the nominee list are loaded before the template list is
                // checked for null. Both queries run even when no template is passed.
                List<SpinePayCommon.BO.MacroMaster> lstMacroPredefine = objMacroMasterDB.GetMacroMaster("PF_Nominee", false);

                // All nominees of the employee come back in one list, and the tables below split
                // it by NomineeType.
                List<DraroTro.BO.EmployeeInfo.NomineeInfo> lstFormDNomi = objNomineeDB.GetList(EmpCode, null, null);

                List<SpinePayCommon.BO.MacroMaster> lstPreMacroMast = null;
                List<SpinePayCommon.BO.MacroMaster> lstPreMacroMastWithDataBase = null;
                List<SpinePayCommon.BO.MacroMaster> lstPreMacroMastWithStaticData = null;

                objEmp = new DraroTro.BO.Employee();

                //To Create Table Only

                StringBuilder sbTble = new StringBuilder();
                // Holds whichever template spelling was looked up last. It is reassigned before
                // each use.
                string MacroBName = string.Empty;
                if (lstMacroTemp != null)
                {
                    // To Get Macro With Database Name
                    lstPreMacroMast = lstMacroPredefine.FindAll(delegate (SpinePayCommon.BO.MacroMaster x)
                    {
                        // Names are matched case-insensitively, and a null name counts as empty. A
                        // template macro with no name therefore matches a master entry with no
                        // name.
                        return lstMacroTemp.Any(m => (Convert.ToString(m.MacroName ?? "").ToLower() == Convert.ToString(x.MacroName ?? "").ToLower()));
                    });

                    // Unlike the Form 11 path, this checks the matched predefined list rather than
                    // the template list before adding the account number parts.
                    if (lstPreMacroMast.Any(x => x.MacroName == "@@AccountNo"))
                    {
                        // The parts are appended to the matched list and carry table and field
                        // names. They therefore land in the database list and are requested from
                        // user_info and empinfo.
                        lstPreMacroMast.Add(new MacroMaster
                        {
                            MacroName = "@@prefix",
                            FieldName = "pf_prefix",
                            TabName = "user_info"
                        });
                        lstPreMacroMast.Add(new MacroMaster
                        {
                            MacroName = "@@compCode",
                            FieldName = "pf_compcode",
                            TabName = "user_info"
                        });
                        lstPreMacroMast.Add(new MacroMaster
                        {
                            MacroName = "@@pfempcode",
                            FieldName = "pf_empcode",
                            TabName = "empinfo"
                        });
                    }

                    lstPreMacroMastWithDataBase = lstPreMacroMast.Where(x => x.TabName != null && x.FieldName != null).ToList();

                    // Here a static macro only needs to lack a table or a field. The Form 11 path
                    // is narrower: it needs both to be missing and a Form11_PF column type.
                    lstPreMacroMastWithStaticData = lstPreMacroMast.Where(x => x.TabName == null || x.FieldName == null).ToList();

                    // To Get Table Data

                    FilterAndFields objFandFields = new FilterAndFields();

                    // The filter restricts the query to one employee. EmpCode is an int, so only a
                    // number is formatted into the condition.
                    objFandFields.ExtraFilterCondition.FilterCondition = string.Format("and empinfo.emp_code = {0}", EmpCode);

                    if (lstPreMacroMast != null)
                    {
                        foreach (SpinePayCommon.BO.MacroMaster objmacroMaster in lstPreMacroMast)
                        {
                            // Only fields from these tables are requested. The table name
                            // comparison is case-sensitive here.
                            if (objmacroMaster.TabName != null
                                && (objmacroMaster.TabName == "empinfo"
                                 || objmacroMaster.TabName == "user_info"
                                 || objmacroMaster.TabName == "EmpUserLogin"
                                 || objmacroMaster.TabName == "empbranch"))
                            {
                                // Macros from other tables stay in the database list and are still
                                // read from the row by field name below. The row must therefore
                                // contain their columns, or the read throws and the method returns
                                // null.
                                objFandFields.PageFieldList.Add(new PageField
                                {
                                    FieldName = objmacroMaster.FieldName,
                                    TabName = objmacroMaster.TabName
                                });
                            }
                        }
                    }

                    DataTable dt = null;
                    // The emp_code filter limits the rows to this one employee.
                    dt = objEmployeeDB.GetList(objFandFields, 0);

                    if (dt != null)
                    {
                        // convert value dependent on table schema
                        if (dt.Columns.Count > 0)
                        {
                            // The caller's template list is replaced by a fresh list of values
                            // once the query returns columns. Otherwise the template list itself
                            // flows on to the additions below.
                            lstMacroTemp = new List<MacroTemplate>();

                            // The lookup lists are fetched once per call and reused for every row.
                            SpinePayCommon.DAL.EntityConstantDB objEntConstDB =
                                new SpinePayCommon.DAL.EntityConstantDB(mCompanyCode);

                            // EMPINFO SEX and MARITAL_STATUS map stored codes to display text.
                            // Here an unmatched code becomes an empty string, while the Form 11
                            // marital status lookup gives null.
                            List<EntityConstant> lstSEX = objEntConstDB.GetList("EMPINFO", "SEX");
                            List<EntityConstant> lstMarstatus = objEntConstDB.GetList("EMPINFO", "MARITAL_STATUS");

                            objSalarySlipDB = new DaldeNix.DAL.SalarySlipDB(mCompanyCode);

                            object objMACVal;
                            // If several rows come back, all their values are appended to the same
                            // list, one set after another.
                            foreach (DataRow dr in dt.Rows)
                            {
                                foreach (SpinePayCommon.BO.MacroMaster objMacroMast in lstPreMacroMastWithDataBase)
                                {
                                    // Marital status and sex codes are shown as their display
                                    // text. Unmatched codes become "".
                                    if (objMacroMast.FieldName.ToLower() == "marital_status")
                                    {
                                        objMACVal = Convert.ToString(lstMarstatus
                                            .Where(x => x.ItemVal == Convert.ToString(dr[objMacroMast.FieldName]))
                                            .Select(z => z.ItemText).FirstOrDefault() ?? "").Trim();

                                    }
                                    else if (objMacroMast.FieldName.ToLower() == "sex")
                                    {
                                        objMACVal = Convert.ToString(lstSEX
                                            .Where(x => x.ItemVal == Convert.ToString(dr[objMacroMast.FieldName]))
                                            .Select(z => z.ItemText).FirstOrDefault() ?? "").Trim();
                                    }
                                    else if (objMacroMast.FieldName.ToLower() == "emp_name")
                                    {
                                        // The extra name entry is looked up in the static list.
                                        // @@certifiedempname must therefore be a master entry
                                        // without table or field for it to be added.
                                        objMACVal = objSalarySlipDB.formatData(dr[objMacroMast.FieldName],
                                        objMacroMast.FieldTypeId, objMacroMast.FieldName, true, 133)
                                            .ToUpper();

                                        // The employee name, upper-cased, is also stored under the
                                        // template's own spelling of @@certifiedempname. When the
                                        // template has no such macro, no extra entry is added.
                                        MacroBName = lstPreMacroMastWithStaticData.Where
                                            (x => x.MacroName.ToLower() == Convert.ToString("@@certifiedempname"))
                                            .Select(y => y.MacroName).FirstOrDefault()?.ToString();

                                        if (MacroBName != null)
                                        {
                                            lstMacroTemp.Add(new MacroTemplate
                                            {
                                                MacroName = MacroBName,
                                                MacroValue = objMACVal
                                            });
                                        }
                                    }
                                    else if (objMacroMast.FieldName.ToLower() == "pf_joindt"
                                        && objMacroMast.MacroName == "@@PF_joindt"
                                        && Convert.ToDateTime(dr["PF_joindt"]).Year <= 1900)
                                    {
                                        // Predefine Macro
                                        objMACVal = Convert.ToString(CommonFunctions
                                            .FormatDate(Convert.ToDateTime(dr["do_join"]), CommonFunctions.dateFormatNo) ?? "").Trim();

                                        // For example, a PF join date in year 1900 or earlier is
                                        // replaced by the formatted do_join date. This entry and
                                        // the general one added after the branch carry the same
                                        // value under the same name, so @@PF_joindt appears twice
                                        // in the list.
                                        MacroBName = "@@PF_joindt";
                                        lstMacroTemp.Add(new MacroTemplate
                                        {
                                            MacroName = MacroBName,
                                            MacroValue = objMACVal
                                        });
                                    }
                                    else
                                    {
                                        // All other fields are formatted with the field's own type
                                        // id.
                                        objMACVal = objSalarySlipDB.formatData(dr[objMacroMast.FieldName],
                                        objMacroMast.FieldTypeId, objMacroMast.FieldName, true, 133);
                                    }

                                    // To add data for predefine data
                                    lstMacroTemp.Add(new MacroTemplate
                                    {
                                        MacroName = objMacroMast.MacroName,
                                        MacroValue = objMACVal
                                    });
                                }
                            }
                        }
                    }

                    // To add data for composite Macro 
                    if (lstMacroTemp != null)
                    {
                        // This runs on every call that has a template list. @@AccountNo is added
                        // even when the template does not use it, and it is empty when the parts
                        // were not fetched.
                        int compval = 0, EmpCompCode = 0;
                        object objTcode = string.Empty;
                        // Same composition as the PF declaration path. The prefix, company code
                        // and PF employee code values are looked up case-insensitively among the
                        // values built for this employee, then joined with "/". The PF employee
                        // code is padded to 5 digits, so 7 becomes "00007".
                        objTcode = Convert.ToString(lstMacroTemp.Where(x => x.MacroName.ToLower() == "@@prefix").Select(y => y.MacroValue).FirstOrDefault());
                        // The part names are lower-cased before comparing, which is why the
                        // @@compCode entry added above is found as @@compcode.
                        compval = Convert.ToInt32(Conversion.Val(lstMacroTemp.Where(x => x.MacroName.ToLower() == "@@compcode").Select(y => y.MacroValue).FirstOrDefault()).ToString());
                        EmpCompCode = Convert.ToInt32(Conversion.Val(lstMacroTemp.Where(x => x.MacroName.ToLower() == "@@pfempcode").Select(y => y.MacroValue).FirstOrDefault()).ToString());
                        if (compval > 0)
                        {
                            objTcode = objTcode + "/" + compval;
                        }
                        if (EmpCompCode > 0)
                        {
                            objTcode = objTcode + "/" + EmpCompCode.ToString().PadLeft(5, '0');
                        }

                        // To initialize composite macro
                        lstMacroTemp.Add(new MacroTemplate()
                        {
                            MacroName = "@@AccountNo",
                            MacroValue = Convert.ToString(objTcode).Trim()
                        });
                    }

                    // To add place data
                    if (Convert.ToString(place ?? "").Trim() != string.Empty)
                    {
                        // If the template has no @@place macro, the name here is null, and the
                        // value is still added under that null name.
                        MacroBName = lstPreMacroMastWithStaticData.Where
                                        (x => x.MacroName.ToLower() == Convert.ToString("@@place"))
                                        .Select(y => y.MacroName).FirstOrDefault()?.ToString();

                        lstMacroTemp.Add(new MacroTemplate
                        {
                            MacroName = MacroBName,
                            MacroValue = Convert.ToString(place ?? "").Trim()
                        });
                    }

                    // To add Form2 form Date
                    if (Form2Date.HasValue)
                    {
                        // The date follows the same rule. It is added only when a date is passed,
                        // under the template's spelling of @@date or a null name.
                        MacroBName = lstPreMacroMastWithStaticData.Where
                                        (x => x.MacroName.ToLower() == Convert.ToString("@@date"))
                                        .Select(y => y.MacroName).FirstOrDefault()?.ToString();

                        // FormatDate with dateFormatNo sets the printed layout. A null result
                        // becomes an empty string after trimming.
                        lstMacroTemp.Add(new MacroTemplate
                        {
                            MacroName = MacroBName,
                            MacroValue = Convert.ToString(CommonFunctions
                                        .FormatDate(Convert.ToDateTime(Form2Date), CommonFunctions.dateFormatNo) ?? "").Trim()
                        });
                    }

                    // table to display nominee information 

                    List<DraroTro.BO.EmployeeInfo.NomineeInfo> lstFPnominiInfo = null;

                    // Part A table 1 starts with a caption row and a row of column numbers from
                    // (1) to (5). Nominee rows follow only when a nominee list exists.
                    sbTble.Append("<table class='table m-t-50' style='border: 0px;' >");
                    sbTble.Append("<thead> </thead>");
                    sbTble.Append("<tbody>");
                    sbTble.Append("<tr>");
                    sbTble.Append("<td class='col-lg-3' width='30%'><p class='text-black text-center'>Name & Address of the Nominee(s)</p></td>");
                    sbTble.Append("<td class='col-lg-2' width='13%'> <p class='text-black text-center'> Nominee's relationship with the member</p></td>");
                    sbTble.Append("<td class='col-lg-2' width='13%'> <p class='text-black text-center'> Date of Birth</p></td>");
                    sbTble.Append("<td class='col-lg-2' width='13%'> <p class='text-black text-center'>Total amt. Or share of accumulation in PF to be paid to each nominee </p></td>");
                    sbTble.Append("<td class='col-lg-3' width='30%'> <p class='text-black text-center'> if the nominee is minor,name & relationship & add. Of the guardian who may receivethe amount during minority of nominee</p></td>");
                    sbTble.Append("</ tr > ");
                    sbTble.Append("<tr>");
                    sbTble.Append("<td class='' width='30%'>");
                    sbTble.Append("<p class='text-black text-center '>(1)</p>");
                    sbTble.Append("</td>");
                    sbTble.Append("<td class='' width='13%'>");
                    sbTble.Append("<p class='text-black text-center '>(2)</p>");
                    sbTble.Append("</td>");

                    sbTble.Append("<td class='' width='13%'>");
                    sbTble.Append("<p class='text-black text-center '>(3)</p>");
                    sbTble.Append("</td>");
                    sbTble.Append("<td class='' width='13%'>");
                    sbTble.Append("<p class='text-black text-center '>(4)</p>");
                    sbTble.Append("</td>");
                    sbTble.Append("<td class='' width='30%'>");
                    sbTble.Append("<p class='text-black text-center '>(5)</p>");
                    sbTble.Append("</td>");
                    sbTble.Append("</tr>");

                    // Without a nominee list none of the three tables are built, so their macros
                    // get no value.
                    if (lstFormDNomi != null)
                    {
                        // B and P nominees fill the PF nomination table, and S entries fill the
                        // family member table.
                        lstFPnominiInfo = lstFormDNomi.Where(x => x.NomineeType == "B" || x.NomineeType == "P").ToList();

                        List<DraroTro.BO.EmployeeInfo.NomineeInfo> lstFPFive = lstFormDNomi.Where(x => x.NomineeType == "S").ToList();

                        if (lstFPnominiInfo != null && lstFPnominiInfo.Count > 0)
                        {
                            // Each B or P nominee gets one row. Name and address share the first
                            // cell, separated by a non-breaking space, and guardian name and
                            // address share the last cell.
                            foreach (DraroTro.BO.EmployeeInfo.NomineeInfo objNom in lstFPnominiInfo)
                            {

                                sbTble.Append("<tr>");
                                sbTble.Append("<td class='' width='30%'>");
                                sbTble.Append("<span class='text-black text-center'>");
                                sbTble.Append(HtmlText(objNom.NomineeName));
                                sbTble.Append("</span>");
                                sbTble.Append("&nbsp;<span class='text-black text-center'>");
                                sbTble.Append(HtmlText(objNom.NomineeAddress));
                                sbTble.Append("</span>");
                                sbTble.Append("</td>");
                                sbTble.Append("<td class='' width='13%'>");
                                sbTble.Append("<span class='text-black text-center'>");
                                sbTble.Append(HtmlText(objNom.NomineeRelName));
                                sbTble.Append("</span>");
                                sbTble.Append("</td>");
                                sbTble.Append("<td class='' width='13%'>");
                                sbTble.Append("<span class='text-black text-center'>");
                                // A birth date that converts to blank text is left empty instead
                                // of being parsed.
                                if (Convert.ToString(objNom.NomineeBirthDate).Trim() != string.Empty)
                                {
                                    // Only a birth date that converts to non-blank text is parsed
                                    // and formatted.
                                    sbTble.Append(Convert.ToString(CommonFunctions
                                        .FormatDate(Convert.ToDateTime(objNom.NomineeBirthDate), CommonFunctions.dateFormatNo) ?? "").Trim());
                                }
                                sbTble.Append("</ span >");
                                sbTble.Append("</td>");
                                sbTble.Append("<td class='' width='13%'>");

                                sbTble.Append("<span class='text-black text-center'>");
                                // NomineePer is written as encoded text. No totalling or check of
                                // the shares is done here.
                                sbTble.Append(HtmlText(objNom.NomineePer));
                                sbTble.Append("</ span >");


                                sbTble.Append("<td class='' width='30%'>");
                                sbTble.Append("<span class='text-black text-center'>");
                                sbTble.Append(HtmlText(objNom.NomineeGuardian));
                                sbTble.Append("</span>");
                                sbTble.Append("<span class='text-black text-center'>");
                                sbTble.Append(HtmlText(objNom.NomineeGuardianAddress));
                                sbTble.Append("</span>");
                                sbTble.Append("</td>");
                                sbTble.Append("</tr>");

                            }
                        }
                        //if  Empty
                        else
                        {
                            // With no B or P nominees, one blank row keeps the layout of the
                            // nomination table.
                            sbTble.Append("<tr>");
                            sbTble.Append("<td class='' width='30%'>");
                            sbTble.Append("<span class='text-black text-center'>&nbsp;</span>");
                            sbTble.Append("&nbsp;<span class='text-black text-center'>&nbsp;</span>");
                            sbTble.Append("</td>");
                            sbTble.Append("<td class='' width='13%'>");
                            sbTble.Append("<span class='text-black text-center'>&nbsp;</span>");
                            sbTble.Append("</td>");
                            sbTble.Append("<td class='' width='13%'>");
                            sbTble.Append("<span class='text-black text-center'>&nbsp;</ span >");
                            sbTble.Append("</td>");
                            sbTble.Append("<td class='' width='13%'>");
                            sbTble.Append("<span class='text-black text-center'>&nbsp;</ span >");
                            sbTble.Append("<td class='' width='30%'>");
                            sbTble.Append("<span class='text-black text-center'>&nbsp;</span>");
                            sbTble.Append("<span class='text-black text-center'>&nbsp;</span>");
                            sbTble.Append("</td>");
                            sbTble.Append("</tr>");
                        }
                        sbTble.Append("</tbody>");

                        sbTble.Append("</table>");

                        // When the template does not register the table macro, the default name is
                        // used. Otherwise the template's own spelling is reused, so replacement
                        // matches the placeholder exactly.
                        if (!(lstPreMacroMastWithStaticData.Any(x => x.MacroName == "@@PartATbl1")))
                        {
                            // This check is case-sensitive on @@PartATbl1. A template spelling
                            // such as @@partatbl1 takes this default branch, so the table is
                            // stored under @@PartATbl1.
                            lstMacroTemp.Add(new MacroTemplate
                            {
                                MacroName = "@@PartATbl1",
                                MacroValue = sbTble.ToString()
                            });
                        }
                        else
                        {
                            // This branch runs only when @@PartATbl1 exists with that exact
                            // spelling, so the case-insensitive lookup here always finds it.
                            MacroBName = lstPreMacroMastWithStaticData.Where
                                        (x => x.MacroName.ToLower() == Convert.ToString("@@partatbl1"))
                                        .Select(y => y.MacroName).FirstOrDefault().ToString();

                            lstMacroTemp.Add(new MacroTemplate
                            {
                                MacroName = MacroBName,
                                MacroValue = sbTble.ToString()
                            });
                        }


                        // The builder is cleared between tables so each macro holds only its own
                        // table's HTML.
                        sbTble.Clear();



                        // Part B table 1 lists S-type entries with a serial number, name and
                        // address, birth date and relationship text.
                        sbTble.Append("<table class='table m-t-50' style='border: 0px;'>");
                        sbTble.Append("<thead>");
                        sbTble.Append("</thead>");
                        sbTble.Append("<tbody>");

                        sbTble.Append("<tr>");
                        sbTble.Append("<td class='col-lg-1'><p class='text-black text-center'>Sr.No.</p></td>");
                        sbTble.Append("<td class='col-lg-5'><p class='text-black text-center'>Name & Address of the family member (s)</p></td>");
                        sbTble.Append("<td class='col-lg-2'> <p class='text-black text-center'> Date of Birth</p></td>");
                        sbTble.Append("<td class='col-lg-4'><p class='text-black text-center'>Relationship with Member</p></td>");
                        sbTble.Append("</tr>");
                        sbTble.Append("<tr>");
                        sbTble.Append(" <td class='col-lg-1'>");
                        sbTble.Append("<p class='text-black text-center'>1</p>");
                        sbTble.Append(" </td>");
                        sbTble.Append(" <td class='col-lg-5'>");
                        sbTble.Append("<p class='text-black text-center'>2</p>");
                        sbTble.Append(" </td>");
                        sbTble.Append(" <td class='col-lg-2'>");
                        sbTble.Append("<p class='text-black text-center'>3</p>");
                        sbTble.Append(" </td>");
                        sbTble.Append(" <td class='col-lg-4'>");
                        sbTble.Append("<p class='text-black text-center'>4</p>");
                        sbTble.Append(" </td>");
                        sbTble.Append("</tr>");

                        // With no S entries, one blank row is shown under the family member
                        // headers.
                        if (lstFPFive != null && lstFPFive.Count > 0)
                        {

                            // cntFive counts only S-type entries, so the numbering restarts at 1
                            // for this table.
                            int cntFive = 0;
                            foreach (DraroTro.BO.EmployeeInfo.NomineeInfo Fivestaff in lstFPFive)
                            {
                                cntFive = cntFive + 1;
                                sbTble.Append("<tr>");
                                sbTble.Append("<td class='col-lg-1'><span class='text-black text-center'>");
                                // Serial numbers start at 1 and follow the order the nominee list
                                // was returned in.
                                sbTble.Append(cntFive);
                                sbTble.Append(" </span> </td>");
                                sbTble.Append(" <td class='col-lg-5'><span class='text-black text-center'> ");
                                sbTble.Append(HtmlText(Fivestaff.NomineeName));
                                sbTble.Append("</span>,");
                                sbTble.Append(" <span class='text-black text-center'>");
                                sbTble.Append(HtmlText(Fivestaff.NomineeAddress));
                                sbTble.Append("</span>");
                                sbTble.Append("<td class='col-lg-2'><span class='text-black text-center'>");
                                if (Convert.ToString(Fivestaff.NomineeBirthDate).Trim() != string.Empty)
                                {
                                    sbTble.Append(Convert.ToString(CommonFunctions
                                        .FormatDate(Convert.ToDateTime(Fivestaff.NomineeBirthDate), CommonFunctions.dateFormatNo) ?? "").Trim());
                                }
                                sbTble.Append("</span></td>");
                                sbTble.Append("<td class='col-lg-4'><span class='text-black text-center'>");
                                // This table prints NomineeRel, while the Part A table prints
                                // NomineeRelName.
                                sbTble.Append(HtmlText(Fivestaff.NomineeRel));
                                sbTble.Append("</span></td>");
                                sbTble.Append("</tr>");

                            }
                        }
                        else
                        {
                            sbTble.Append("<tr>");
                            sbTble.Append("<td class='col-lg-1'><span class='text-black text-center'>&nbsp;</span> </td>");
                            sbTble.Append("<td class='col-lg-5'><span class='text-black text-center'>&nbsp;</span></td>");
                            sbTble.Append("<td class='col-lg-2'><span class='text-black text-center'>&nbsp;</span></td>");
                            sbTble.Append("<td class='col-lg-4'><span class='text-black text-center'>&nbsp;</span></td>");
                            sbTble.Append("</tr>");
                        }
                        sbTble.Append("</tbody></table>");
                        // Part B table 1 is checked case-insensitively against the template's
                        // static macros before choosing the default or the registered name.
                        if (!(lstPreMacroMastWithStaticData.Any(x => x.MacroName.ToLower() == "@@partbtbl1")))
                        {
                            lstMacroTemp.Add(new MacroTemplate
                            {
                                MacroName = "@@PartBTbl1",
                                MacroValue = Convert.ToString(sbTble).Trim()
                            });
                        }
                        else
                        {
                            // Here the existence test is case-insensitive, so whatever spelling of
                            // @@partbtbl1 the static list holds is reused as the entry name.
                            MacroBName = lstPreMacroMastWithStaticData.Where
                                        (x => x.MacroName.ToLower() == Convert.ToString("@@partbtbl1"))
                                        .Select(y => y.MacroName).FirstOrDefault().ToString();

                            lstMacroTemp.Add(new MacroTemplate
                            {
                                MacroName = MacroBName,
                                MacroValue = Convert.ToString(sbTble).Trim()
                            });
                        }

                        sbTble.Clear();

                        // Part B table 2 has three columns. Its nominee rows carry data-macro
                        // attributes naming the field in each cell.
                        sbTble.Append("<table class='table m-t-50' style='border: 0px;'>");
                        sbTble.Append("<thead></thead>");
                        sbTble.Append("<tbody>");
                        sbTble.Append("<tr>");
                        sbTble.Append("<td class=''>");
                        sbTble.Append("<p class='text-black text-center'>Name & Address of the family member</p>");
                        sbTble.Append("</td>");
                        sbTble.Append("<td class='col-lg-2'><p class='text-black text-center'> Date of Birth</p></td>");
                        sbTble.Append("<td class='col-lg-4'><p class='text-black text-center'>Relationship with member</p></td>");
                        sbTble.Append("</tr>");
                        sbTble.Append("<tr>");
                        sbTble.Append("<td class='col-lg-4'><p class='text-black text-center'>(1)</p></td>");
                        sbTble.Append("<td class='col-lg-2'><p class='text-black text-center'>(2)</p></td>");
                        sbTble.Append("<td class='col-lg-2'><p class='text-black text-center'>(3)</p></td>");
                        // Only a print request lists the I-type entries. Otherwise the table keeps
                        // its headers and one blank row.
                        if (isPrint)
                        {
                            // Reuses lstFPnominiInfo, replacing the B and P list with the I-type
                            // entries.
                            lstFPnominiInfo = lstFormDNomi.Where(x => x.NomineeType == "I").ToList();
                            if (lstFPnominiInfo != null && lstFPnominiInfo.Count > 0)
                            {
                                foreach (DraroTro.BO.EmployeeInfo.NomineeInfo objNom in lstFPnominiInfo)
                                {
                                    sbTble.Append("<tr>");
                                    sbTble.Append("<td class=''><span class='text-black text-center col-lg-4' data-macro='@@NomName'>");
                                    sbTble.Append(HtmlText(objNom.NomineeName));
                                    sbTble.Append(" </span>");
                                    sbTble.Append("<span class='text-black text-center col-lg-8' data-macro='@@NomAdress'>");
                                    sbTble.Append(HtmlText(objNom.NomineeAddress));
                                    sbTble.Append("</span>");
                                    sbTble.Append("</td>");
                                    sbTble.Append("<td class=''><span class='text-black text-center' data-macro='@@NomDOB'>");
                                    if (Convert.ToString(objNom.NomineeBirthDate).Trim() != string.Empty)
                                    {
                                        sbTble.Append(Convert.ToString(CommonFunctions
                                            .FormatDate(Convert.ToDateTime(objNom.NomineeBirthDate), CommonFunctions.dateFormatNo) ?? "").Trim());
                                    }
                                    sbTble.Append(" </span></td>");
                                    sbTble.Append("<td class=''><span class='text-black text-center' data-macro='@@NomRel'>");
                                    sbTble.Append(HtmlText(objNom.NomineeRelName));
                                    sbTble.Append(" </span></td>");

                                    sbTble.Append("</tr>");
                                }
                            }
                        }
                        // !isPrint is tested first because, when isPrint is false, lstFPnominiInfo
                        // still holds the B and P list from Part A. Without it, that list would
                        // suppress the blank row.
                        if (!isPrint || lstFPnominiInfo == null || lstFPnominiInfo.Count == 0)
                        {
                            sbTble.Append("<tr>");
                            sbTble.Append("<td class=''><span class='text-black text-center'>&nbsp;</span></td>");
                            sbTble.Append("<td class=''><span class='text-black text-center'>&nbsp;</span></td>");
                            sbTble.Append("<td class=''><span class='text-black text-center'>&nbsp;</span></td>");
                            sbTble.Append("</tr>");
                        }
                        sbTble.Append("</tbody>");
                        sbTble.Append("</table>");
                        // Part B table 2 is always stored under "@@PartBTbl2", whether or not the
                        // template registers it.
                        if (!(lstPreMacroMastWithStaticData.Any(x => x.MacroName.ToLower() == "@@partbtbl2")))
                        {
                            lstMacroTemp.Add(new MacroTemplate
                            {
                                MacroName = "@@PartBTbl2",
                                MacroValue = Convert.ToString(sbTble).Trim()
                            });
                        }
                        else
                        {
                            MacroBName = lstPreMacroMastWithStaticData.Where
                                        (x => x.MacroName.ToLower() == Convert.ToString("@@partbtbl2"))
                                        .Select(y => y.MacroName).FirstOrDefault().ToString();

                            lstMacroTemp.Add(new MacroTemplate
                            {
                                MacroName = "@@PartBTbl2",
                                MacroValue = Convert.ToString(sbTble).Trim()
                            });
                        }

                    }
                }
                // When the query returned no columns, the caller's own list object is returned
                // with the composite, place, date and table entries appended to it in place.
                return lstMacroTemp;

            }
            catch (Exception ex)
            {
                // Errors are logged and null is returned, so a partial Form 2 list is never handed
                // back.
                System.Type cls = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Can not get nominee information of Form2 details.", ex, cls
                    , SylaTec.ExceptionHandler.ExceptionType.Critical);
                return null;
            }
        }


        #region Form F

        /// <summary>
        /// This method will Fetch all Macro from DB and create html from Emp nom., emp_tbl and witness tbl
        /// </summary>
        /// <param name="EmpCode"></param>
        /// <returns></returns>
        public List<SpinePayCommon.BO.MacroTemplate> GetEmpFormFData(int EmpCode, List<SpinePayCommon.BO.MacroTemplate> lstMacroTemp, string place
            , DateTime? Date, bool printEmpCode = false)
        {
            // Builds Form F macro values for one employee: the Form_F master fields the template
            // uses, @@place, an optional @@date, a table of G-type nominees and a witness table
            // drawn from the same nominees. printEmpCode makes the ticket_no macro print the
            // employee's emp_t_code. No account number is composed on this path.
            try
            {
                DraroTro.DAL.EmployeeInfo.NomineeInfoDB objNomineeDB = new DraroTro.DAL.EmployeeInfo.NomineeInfoDB(mCompanyCode);

                SpinePayCommon.DAL.MacroMasterDB objMacroMasterDB = new SpinePayCommon.DAL.MacroMasterDB(mCompanyCode);
                // The Form_F macro master and the employee's nominees are loaded up front, before
                // the template list is checked.
                List<SpinePayCommon.BO.MacroMaster> lstMacroPredefine = objMacroMasterDB.GetMacroMaster("Form_F", false);
                List<DraroTro.BO.EmployeeInfo.NomineeInfo> lstFormFNomi = objNomineeDB.GetList(EmpCode, null, null);

                List<SpinePayCommon.BO.MacroMaster> lstPreMacroMast = null;
                List<SpinePayCommon.BO.MacroMaster> lstPreMacroMastWithDataBase = null;
                List<SpinePayCommon.BO.MacroMaster> lstPreMacroMastWithStaticData = null;
                objEmp = new DraroTro.BO.Employee();

                //To Create Table Only
                StringBuilder sbTble = new StringBuilder();
                string MacroBName = string.Empty;
                // A null template list skips everything, and the method returns null.
                if (lstMacroTemp != null)
                {
                    // To Get Macro With Database Name

                    lstPreMacroMast = lstMacroPredefine.FindAll(delegate (SpinePayCommon.BO.MacroMaster x)
                    {
                        return lstMacroTemp.Any(m => (Convert.ToString(m.MacroName ?? "").ToLower() == Convert.ToString(x.MacroName ?? "").ToLower()));
                    });

                    lstPreMacroMastWithDataBase = lstPreMacroMast.Where(x => x.TabName != null && x.FieldName != null).ToList();

                    // The static macros, those missing a table or a field, supply the template
                    // spellings for @@place, @@date and the two table macros.
                    lstPreMacroMastWithStaticData = lstPreMacroMast.Where(x => x.TabName == null || x.FieldName == null).ToList();

                    // To Get Table Data

                    FilterAndFields objFandFields = new FilterAndFields();

                    // The emp_code filter limits the query to this one employee.
                    objFandFields.ExtraFilterCondition.FilterCondition = string.Format("and empinfo.emp_code = {0}", EmpCode);
                    // emp_t_code is always fetched because the ticket_no macro reads it when
                    // printEmpCode is set.
                    objFandFields.PageFieldList.Add(new PageField
                    {
                        FieldName = "emp_t_code",
                        TabName = "empinfo"
                    });

                    if (lstPreMacroMast != null)
                    {
                        // The tables listed here are lower-case, and the macro's table name is
                        // lower-cased before comparing, so any casing in the master data matches.
                        List<string> lstTableName = new List<string>() { "empinfo", "user_info", "empuserlogin", "personaldetail", "empdept", "desigmaster" };
                        foreach (SpinePayCommon.BO.MacroMaster objmacroMaster in lstPreMacroMast)
                        {
                            // Macros from other tables still sit in the database list and are read
                            // from the row by field name. Their columns must therefore be among
                            // those returned.
                            if (objmacroMaster.TabName != null && lstTableName.Any(x => x == objmacroMaster.TabName.ToLower()))
                            {
                                objFandFields.PageFieldList.Add(new PageField
                                {
                                    FieldName = objmacroMaster.FieldName,
                                    TabName = objmacroMaster.TabName
                                });
                            }
                        }
                    }

                    DataTable dt = null;
                    dt = objEmployeeDB.GetList(objFandFields, 0);

                    if (dt != null)
                    {
                        // convert value dependent on table schema
                        if (dt.Columns.Count > 0)
                        {
                            // Once the query returns columns, the local reference is switched to a
                            // fresh list, and the caller's own list is left as it was.
                            lstMacroTemp = new List<MacroTemplate>();

                            SpinePayCommon.DAL.EntityConstantDB objEntConstDB =
                                new SpinePayCommon.DAL.EntityConstantDB(mCompanyCode);

                            // Both lookup lists are read once per call and reused for every row.
                            List<EntityConstant> lstSEX = objEntConstDB.GetList("EMPINFO", "SEX");
                            List<EntityConstant> lstMarstatus = objEntConstDB.GetList("EMPINFO", "MARITAL_STATUS");

                            objSalarySlipDB = new DaldeNix.DAL.SalarySlipDB(mCompanyCode);

                            object objMACVal;
                            foreach (DataRow dr in dt.Rows)
                            {
                                foreach (SpinePayCommon.BO.MacroMaster objMacroMast in lstPreMacroMastWithDataBase)
                                {
                                    if (objMacroMast.FieldName.ToLower() == "marital_status")
                                    {
                                        objMACVal = Convert.ToString(lstMarstatus
                                            .Where(x => x.ItemVal == Convert.ToString(dr[objMacroMast.FieldName]))
                                            .Select(z => z.ItemText).FirstOrDefault() ?? "").Trim();

                                    }
                                    else if (objMacroMast.FieldName.ToLower() == "sex")
                                    {
                                        objMACVal = Convert.ToString(lstSEX
                                            .Where(x => x.ItemVal == Convert.ToString(dr[objMacroMast.FieldName]))
                                            .Select(z => z.ItemText).FirstOrDefault() ?? "").Trim();
                                    }
                                    else if (objMacroMast.FieldName.ToLower() == "ticket_no" & printEmpCode)
                                    {
                                        // When printEmpCode is false, a ticket_no macro falls
                                        // through to the general branch and is formatted from its
                                        // own field. When it is true, emp_t_code is formatted with
                                        // type id 14 in its place.
                                        objMACVal = objSalarySlipDB.formatData(dr["emp_t_code"],
                                       14, "emp_t_code", true, 133);
                                    }
                                    else
                                    {
                                        objMACVal = objSalarySlipDB.formatData(dr[objMacroMast.FieldName],
                                        objMacroMast.FieldTypeId, objMacroMast.FieldName, true, 133);
                                    }

                                    // To add data for predefine data
                                    lstMacroTemp.Add(new MacroTemplate
                                    {
                                        MacroName = objMacroMast.MacroName,
                                        MacroValue = objMACVal
                                    });
                                }
                            }
                        }
                    }

                    // To add place data
                    MacroBName = lstPreMacroMastWithStaticData.Where
                                    (x => x.MacroName.ToLower() == Convert.ToString("@@place"))
                                    .Select(y => y.MacroName).FirstOrDefault()?.ToString();

                    // Unlike Form 2, the place is always added here, even when empty. The name is
                    // null if the template has no @@place.
                    lstMacroTemp.Add(new MacroTemplate
                    {
                        MacroName = MacroBName,
                        MacroValue = Convert.ToString(place ?? "").Trim()
                    });

                    // To add Form2 form Date
                    if (Date.HasValue)
                    {
                        // Added only when a date is given. The name is null if the template has no
                        // @@date.
                        MacroBName = lstPreMacroMastWithStaticData.Where
                                        (x => x.MacroName.ToLower() == Convert.ToString("@@date"))
                                        .Select(y => y.MacroName).FirstOrDefault()?.ToString();

                        lstMacroTemp.Add(new MacroTemplate
                        {
                            MacroName = MacroBName,
                            MacroValue = Convert.ToString(CommonFunctions
                                        .FormatDate(Convert.ToDateTime(Date), CommonFunctions.dateFormatNo) ?? "").Trim()
                        });
                    }

                    // table to display nominee information 

                    if (lstFormFNomi != null)
                    {
                        // Only type G nominees are shown in the gratuity nominee table.
                        List<DraroTro.BO.EmployeeInfo.NomineeInfo> lstFPnominiInfo = lstFormFNomi.Where(x => x.NomineeType == "G").ToList();

                        sbTble.Clear();
                        // The name caption spans two columns, so each data row has five cells:
                        // name, address, relationship, birth date and share.
                        sbTble.Append("<table class='table m-t-50' style='border: 0px;'>");
                        sbTble.Append("<thead>");
                        sbTble.Append("</thead>");
                        sbTble.Append("<tbody>");
                        sbTble.Append("<tr>");
                        sbTble.Append("<td class='col-lg-3' colspan='2'><p class='text-black text-center'>Name in full with full address of the nominee(s) </p></td>");
                        sbTble.Append("<td class='col-lg-2'><p class='text-black text-center'>Relationship with the Employee </p></td>");
                        sbTble.Append("<td class='col-lg-2'> <p class='text-black text-center'> Date of Birth / </br>Age</p></td>");
                        sbTble.Append("<td class='col-lg-2'> <p class='text-black text-center'> Proportion by which the gratuity will be shared </p></td>");
                        sbTble.Append("</tr>");
                        sbTble.Append("<tr>");
                        sbTble.Append("<td class='' width='50%' colspan='2'>");
                        sbTble.Append("<p class='text-black text-center '>(1)</p>");
                        sbTble.Append("</td>");
                        sbTble.Append("<td class='' width='15%'>");
                        sbTble.Append("<p class='text-black text-center '>(2)</p>");
                        sbTble.Append("</td>");

                        sbTble.Append("<td class='' width='15%'>");
                        sbTble.Append("<p class='text-black text-center '>(3)</p>");
                        sbTble.Append("</td>");
                        sbTble.Append("<td class='' width='20%'>");
                        sbTble.Append("<p class='text-black text-center '>(4)</p>");
                        sbTble.Append("</td>");
                        sbTble.Append("</tr>");
                        // With no G nominees, one blank row of five cells keeps the table
                        // printable.
                        if (lstFPnominiInfo != null && lstFPnominiInfo.Count > 0)
                        {
                            foreach (DraroTro.BO.EmployeeInfo.NomineeInfo objNom in lstFPnominiInfo)
                            {
                                sbTble.Append("<tr>");
                                sbTble.Append(" <td width='25%'><span class='text-black text-center'> ");
                                sbTble.Append(HtmlText(objNom.NomineeName));
                                sbTble.Append("</span></td>");
                                sbTble.Append("<td width='25%'> <span class='text-black text-center'>");
                                sbTble.Append(HtmlText(objNom.NomineeAddress));
                                sbTble.Append("</span></td>");
                                sbTble.Append("<td width='15%'><p class='text-black text-center'>");
                                // The relationship text comes from NomineeRel, as in the Form 2
                                // Part B table 1.
                                sbTble.Append(HtmlText(objNom.NomineeRel));
                                sbTble.Append("</p></td>");
                                sbTble.Append("<td width='15%'><p class='text-black text-center'>");
                                if (Convert.ToString(objNom.NomineeBirthDate).Trim() != string.Empty)
                                {
                                    sbTble.Append(Convert.ToString(CommonFunctions
                                        .FormatDate(Convert.ToDateTime(objNom.NomineeBirthDate), CommonFunctions.dateFormatNo) ?? "").Trim());
                                }
                                sbTble.Append("</p></td>");
                                sbTble.Append("<td width='15%'><p class='text-black text-center'>");
                                sbTble.Append(HtmlText(objNom.NomineePer));
                                sbTble.Append("</p></td>");
                                sbTble.Append("</tr>");
                            }
                        }
                        else
                        {
                            sbTble.Append("<tr>");
                            sbTble.Append("<td  width='25%'><span class='text-black text-center'>&nbsp;</span> </td>");
                            sbTble.Append("<td  width='25%'><span class='text-black text-center'>&nbsp;</span></td>");
                            sbTble.Append("<td  width='15%'><span class='text-black text-center'>&nbsp;</span></td>");
                            sbTble.Append("<td  width='15%'><span class='text-black text-center'>&nbsp;</span></td>");
                            sbTble.Append("<td  width='15%'><span class='text-black text-center'>&nbsp;</span></td>");
                            sbTble.Append("</tr>");
                        }
                        sbTble.Append("</tbody></table>");
                        // A default name is used when the template does not register the table
                        // macro, and the template's spelling otherwise.
                        if (!(lstPreMacroMastWithStaticData.Any(x => x.MacroName.ToLower() == "@@nomineetbl")))
                        {
                            lstMacroTemp.Add(new MacroTemplate
                            {
                                MacroName = "@@NomineeTbl",
                                MacroValue = Convert.ToString(sbTble).Trim()
                            });
                        }
                        else
                        {
                            // This runs only when some spelling of @@nomineetbl exists in the
                            // static list, so the lookup always finds a name.
                            MacroBName = lstPreMacroMastWithStaticData.Where
                                         (x => x.MacroName.ToLower() == Convert.ToString("@@nomineetbl"))
                                         .Select(y => y.MacroName).FirstOrDefault().ToString();
                            lstMacroTemp.Add(new MacroTemplate
                            {
                                MacroName = MacroBName,
                                MacroValue = Convert.ToString(sbTble).Trim()
                            });
                        }
                        sbTble.Clear();
                        sbTble.Clear();
                        // The witness table has a caption row, then one row per G nominee, or one
                        // blank row when there are none.
                        sbTble.Append("<table class='table m-t-50' style='border: 0px;'>");
                        sbTble.Append("<thead>");
                        sbTble.Append("</thead>");
                        sbTble.Append("<tbody>");
                        sbTble.Append("<tr>");
                        sbTble.Append("<td class='col-lg-3'><p class='text-black text-center'>Name in full and full address of : </p></td>");
                        sbTble.Append("<td class='col-lg-2'><p class='text-black text-center'> Signature of witnesses : </p></td>");
                        sbTble.Append("</tr>");

                        //if not empty
                        if (lstFPnominiInfo != null && lstFPnominiInfo.Count > 0)
                        {
                            // The witness rows print each G nominee's guardian name in bold and
                            // the guardian address, leaving the signature cell empty.
                            foreach (DraroTro.BO.EmployeeInfo.NomineeInfo item in lstFPnominiInfo)
                            {

                                //To bind Row
                                sbTble.Append("<tr>");


                                sbTble.Append(" <td width='40%'><span class='text-black text-center'> ");
                                // Only the guardian name is bold. Both the name and the address
                                // are HTML-encoded.
                                sbTble.Append("<b>" + HtmlText(item.NomineeGuardian) + "</b>");
                                sbTble.Append("<br>");
                                sbTble.Append(HtmlText(item.NomineeGuardianAddress));
                                sbTble.Append("<br></span></td>");
                                sbTble.Append("<td width='60%'> <span class='text-black text-center'>");
                                sbTble.Append("</span></td>");
                                sbTble.Append("</tr>");

                            }

                        }
                        else
                        {
                            sbTble.Append("<tr>");
                            sbTble.Append("<td  width='40%'><span class='text-black text-center'>&nbsp;</span> </td>");
                            sbTble.Append("<td  width='60%'><span class='text-black text-center'>&nbsp;</span></td>");
                            sbTble.Append("</tr>");
                        }
                        sbTble.Append("</tbody></table>");
                        // The same rule applies to the witness table name, and the default is
                        // lower-case "@@witnesstbl".
                        if (!(lstPreMacroMastWithStaticData.Any(x => x.MacroName.ToLower() == "@@witnesstbl")))
                        {
                            lstMacroTemp.Add(new MacroTemplate
                            {
                                MacroName = "@@witnesstbl",
                                MacroValue = Convert.ToString(sbTble).Trim()
                            });
                        }
                        else
                        {
                            MacroBName = lstPreMacroMastWithStaticData.Where
                                         (x => x.MacroName.ToLower() == Convert.ToString("@@witnesstbl"))
                                         .Select(y => y.MacroName).FirstOrDefault().ToString();
                            lstMacroTemp.Add(new MacroTemplate
                            {
                                MacroName = MacroBName,
                                MacroValue = Convert.ToString(sbTble).Trim()
                            });
                        }
                        sbTble.Clear();
                    }
                }
                // Returns the rebuilt list when the query returned columns. Otherwise it returns
                // the caller's list with the place, date and table entries appended.
                return lstMacroTemp;
            }
            catch (Exception ex)
            {
                // Failures are logged as critical and surface to the caller only as a null result.
                System.Type cls = System.Type.GetType(MYNAMESPACE);

                SylaTec.ExceptionHandler.ExceptionLog("Can not get nominee information of Form F details.", ex, cls
                    , SylaTec.ExceptionHandler.ExceptionType.Critical);
                return null;
            }
        }

        #endregion

    }
}
