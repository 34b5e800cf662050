/*
 * Builds a human-readable audit sentence describing how one application setup value changed, for a
 * given module name. It branches first on whether the setup type and display value are both
 * present in DicAppSetup, then on DisplayValue and SetupType, turning stored codes into labels
 * before formatting "For {module} {remark} has been changed from {old} to {new}" or a variant.
 * Labels come from ViewBag lists, sub-process and shift lists from managers, or fixed tables in
 * the method. Several branches overwrite obj.SetupValue and obj.OldSetupValue with "blank", so the
 * caller's object is changed as a side effect.
 */
using Microsoft.VisualBasic;
using SylaTec;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using SpinePayCommon.BO.Helpers;
using DraroTro.BLL;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DaldeNix.BLL;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Dynamic;
using System.Linq;
using System.Net.Mail;
using System.Runtime.Caching;
using System.Web;
using System.Web.Mvc;

namespace AlreRex.Areas.AppSettings.Controllers
{
  public partial class ConfigController : Controller
  {
    /// <summary>
    /// Returns the remark for obj, or an empty string when no branch assigns one. ForModule is only
    /// inserted into the text and never looked up.
    /// </summary>
    private string GetRemarkForLog(AppSetUp obj, string ForModule)
    {
      string remark = string.Empty;
      // Holds the old and new labels for the three list-based Process types, split from one
      // comma-joined string.
      string[] StrArr = (string[]) null;
      // The key and value checks are independent: SetupType must be some key and DisplayValue must
      // be some value, not necessarily of the same entry. If either check fails, the later else-if
      // chain handles the setup.
      if (DicAppSetup.Keys.Contains<string>(obj.SetupType) && DicAppSetup.Values.Contains<string>(obj.DisplayValue))
      {
        if (obj.DisplayValue == "Process")
        {
          // Called before any ViewBag list is read in the Process branch, because RoundBasic,
          // RoundNetSalary, ColumnList and PaymentCol are read from ViewBag after it.
          this.FillDropDown_Process();
          if (obj.SetupType == "RoundBasic")
          {
            // GetSetupOld_NewVal's result is split on commas, and items 0 and 1 are used as old
            // and new. A result with no comma would make StrArr[1] throw IndexOutOfRangeException.
            StrArr = this.GetSetupOld_NewVal(obj.OldSetupValue, obj.SetupValue, this.ViewBag.RoundBasic).Split(',');
            remark = string.Format("For {0} {1} has been changed from {2} to {3}", (object) ForModule, (object) obj.SetupRemark, (object) StrArr[0], (object) StrArr[1]);
          }
          if (obj.SetupType == "RoundNetSalary")
          {
            StrArr = this.GetSetupOld_NewVal(obj.OldSetupValue, obj.SetupValue, this.ViewBag.RoundNetSalary).Split(',');
            remark = string.Format("For {0} {1} has been changed from {2} to {3}", (object) ForModule, (object) obj.SetupRemark, (object) StrArr[0], (object) StrArr[1]);
          }
          if (obj.SetupType == "UploadExpenseCol")
          {
            StrArr = this.GetSetupOld_NewVal(obj.OldSetupValue, obj.SetupValue, this.ViewBag.ColumnList).Split(',');
            remark = string.Format("For {0} {1} has been changed from {2} to {3}", (object) ForModule, (object) obj.SetupRemark, (object) StrArr[0], (object) StrArr[1]);
          }
          if (obj.SetupType == "SubProcess")
          {
            // Works out which sub-process ids were removed and added, then maps the ids to process
            // names. For example, old ids [1,2] and new ids [2,3] give removed [1] and added [3].
            List<string> lstAddedAppSetupValues = (List<string>) null;
            List<string> lstRemovedAppSetupValues = (List<string>) null;
            List<string> lstOldSetupValue = !string.IsNullOrEmpty(obj.OldSetupValue) ? CsharpHelper.ConvertToListString(obj.OldSetupValue) : (List<string>) null;
            List<string> lstSetupValue = !string.IsNullOrEmpty(obj.SetupValue) ? CsharpHelper.ConvertToListString(obj.SetupValue) : (List<string>) null;
            List<SubProcess> subProcessList = SalaryProcessManager.SubProcessList();
            // When the new list is null, every old id counts as removed. When the old list is
            // null, the result stays null.
            if (lstSetupValue != null)
              lstRemovedAppSetupValues = lstOldSetupValue?.Where<string>((Func<string, bool>) (x => !lstSetupValue.Any<string>((Func<string, bool>) (y => y.Equals(x))))).ToList<string>();
            else
              lstRemovedAppSetupValues = lstOldSetupValue;
            // Ids are matched against Convert.ToString of each SubProcess.Id. Ids with no matching
            // sub-process are dropped, and names come out in subProcessList order, not input
            // order. A null subProcessList leaves the list null.
            lstRemovedAppSetupValues = lstRemovedAppSetupValues == null ? (List<string>) null : subProcessList?.Where<SubProcess>((Func<SubProcess, bool>) (x => lstRemovedAppSetupValues.Any<string>((Func<string, bool>) (y => y.Equals(Convert.ToString(x.Id)))))).Select<SubProcess, string>((Func<SubProcess, string>) (z => z.ProcessName)).ToList<string>();
            // Mirror of the removed calculation. When the old list is null, every new id counts as
            // added.
            if (lstOldSetupValue != null)
              lstAddedAppSetupValues = lstSetupValue?.Where<string>((Func<string, bool>) (x => !lstOldSetupValue.Any<string>((Func<string, bool>) (y => y.Equals(x))))).ToList<string>();
            else
              lstAddedAppSetupValues = lstSetupValue;
            lstAddedAppSetupValues = lstAddedAppSetupValues == null ? (List<string>) null : subProcessList?.Where<SubProcess>((Func<SubProcess, bool>) (x => lstAddedAppSetupValues.Any<string>((Func<string, bool>) (y => y.Equals(Convert.ToString(x.Id)))))).Select<SubProcess, string>((Func<SubProcess, string>) (z => z.ProcessName)).ToList<string>();
            if (lstRemovedAppSetupValues != null && lstRemovedAppSetupValues.Count > 0)
              remark = string.Format("{0} has been removed ", (object) CsharpHelper.ConvertToCommaSeperatedString(lstRemovedAppSetupValues));
            // When something was also removed, the added text is appended after the removed text.
            // The removed text ends with a space, so names A and C give "A has been removed and C
            // has been added".
            if (lstAddedAppSetupValues != null && lstAddedAppSetupValues.Count > 0)
              remark = string.Format("{0} {1} has been added", lstRemovedAppSetupValues == null || lstRemovedAppSetupValues.Count <= 0 ? (object) "" : (object) (remark + "and"), (object) CsharpHelper.ConvertToCommaSeperatedString(lstAddedAppSetupValues));
            // When nothing was added or removed, the inner remark is empty, so the result is just
            // "For {module} {remark} " with trailing spaces.
            remark = string.Format("For {0} {1} {2}", (object) ForModule, (object) obj.SetupRemark, (object) remark);
          }
          if (obj.SetupType == "PaymentCol")
          {
            // Both values are turned into variable names through the same ViewBag.PaymentCol list.
            // Leading and trailing commas and spaces are trimmed so a joined list does not end in
            // a separator.
            string Source = this.GetPaymentColVariableName(obj.OldSetupValue, this.ViewBag.PaymentCol).Trim(',', ' ');
            string x = this.GetPaymentColVariableName(obj.SetupValue, this.ViewBag.PaymentCol).Trim(',', ' ');
            remark = string.Format("For {0} {1} has been changed from {2} to {3}", (object) ForModule, (object) obj.SetupRemark, (object) Source, (object) x);
          }
          if (obj.SetupType == "SetDefProcessDate")
          {
            // Empty or whitespace values are shown as the word "blank" and written back into obj.
            if (string.IsNullOrWhiteSpace(obj.SetupValue))
              obj.SetupValue = "blank";
            if (string.IsNullOrWhiteSpace(obj.OldSetupValue))
              obj.OldSetupValue = "blank";
            // Any "+" characters in SetupRemark are removed and the result is trimmed before
            // formatting. KeepMinPercentAmtOfNetSal and ConsiderTDSRate do the same.
            remark = string.Format("For {0} {1} has been changed from {2} to {3}", (object) ForModule, (object) obj.SetupRemark.Replace("+", "").Trim(), (object) obj.OldSetupValue, (object) obj.SetupValue);
          }
          if (obj.SetupType == "KeepMinPercentAmtOfNetSal")
          {
            if (string.IsNullOrWhiteSpace(obj.SetupValue))
              obj.SetupValue = "blank";
            if (string.IsNullOrWhiteSpace(obj.OldSetupValue))
              obj.OldSetupValue = "blank";
            remark = string.Format("For {0} {1} has been changed from {2} to {3}", (object) ForModule, (object) obj.SetupRemark.Replace("+", "").Trim(), (object) obj.OldSetupValue, (object) obj.SetupValue);
          }
        }
        else if (obj.DisplayValue == "Form16")
        {
          // Called before ViewBag.HRAExemption and ViewBag.TanFields are read below.
          this.FillDropDown_Form16();
          // This HRA block runs for every Form16 setup type, not only an HRA one. A later TAN
          // match can overwrite the remark it sets.
          if (this.ViewBag.HRAExemption != null)
          {
            string Source1 = string.Empty;
            string Source2 = string.Empty;
            // Each item is dynamic, so Value is compared with the setup strings at run time. The
            // loop stops as soon as both the old and new labels are found. If either is never
            // found, no remark is set here.
            foreach (dynamic obj1 in (IEnumerable) this.ViewBag.HRAExemption)
            {
              if (obj.OldSetupValue == obj1.Value)
                Source1 = (string) obj1.Text;
              if (obj.SetupValue == obj1.Value)
                Source2 = (string) obj1.Text;
              if (!string.IsNullOrEmpty(Source1) && !string.IsNullOrEmpty(Source2))
              {
                remark = string.Format("For {0} {1} has been changed from {2} to {3}", (object) ForModule, (object) obj.SetupRemark, (object) Source1, (object) Source2);
                break;
              }
            }
          }
          if (obj.SetupType == "EmpTANForm16Field" && this.ViewBag.TanFields != null)
          {
            string Source1 = string.Empty;
            string Source2 = string.Empty;
            foreach (dynamic app in (IEnumerable) this.ViewBag.TanFields)
            {
              if (obj.OldSetupValue == app.Value)
                Source1 = (string) app.Text;
              if (obj.SetupValue == app.Value)
                Source2 = (string) app.Text;
              // A missing value or "0" is shown as "blank", overriding any match. This only
              // happens inside the loop, so an empty TanFields list leaves the remark unset.
              if (string.IsNullOrWhiteSpace(obj.OldSetupValue) || obj.OldSetupValue == "0")
                Source1 = "blank";
              if (string.IsNullOrWhiteSpace(obj.SetupValue) || obj.SetupValue == "0")
                Source2 = "blank";
              if (!string.IsNullOrEmpty(Source1) && !string.IsNullOrEmpty(Source2))
              {
                remark = string.Format("For {0} {1} has been changed from {2} to {3}", (object) ForModule, (object) obj.SetupRemark, (object) Source1, (object) Source2);
                break;
              }
            }
          }
        }
        else if (obj.DisplayValue == "TaxProjection")
        {
          // ConsiderTDSRate is the only TaxProjection type given a remark. Any other type here
          // returns an empty string.
          if (obj.SetupType == "ConsiderTDSRate")
          {
            if (string.IsNullOrWhiteSpace(obj.SetupValue))
              obj.SetupValue = "blank";
            if (string.IsNullOrWhiteSpace(obj.OldSetupValue))
              obj.OldSetupValue = "blank";
            remark = string.Format("For {0} {1} has been changed from {2} to {3}", (object) ForModule, (object) obj.SetupRemark.Replace("+", "").Trim(), (object) obj.OldSetupValue, (object) obj.SetupValue);
          }
        }
        else if (obj.SetupType == "EmpCodePrefixSett" && obj.DisplayValue == "Masters")
        {
          string Source1 = string.Empty;
          string Source2 = string.Empty;
          // Source1 receives the label of the new value and Source2 the label of the old value.
          // That is why the format below passes Source2 before Source1. Codes other than 0, 1 or 2
          // give an empty label.
          switch (obj.SetupValue)
          {
            case "0":
              Source1 = "Custom";
              break;
            case "1":
              Source1 = "As Employee Name";
              break;
            case "2":
              Source1 = "As Master Alias";
              break;
          }
          switch (obj.OldSetupValue)
          {
            case "0":
              Source2 = "Custom";
              break;
            case "1":
              Source2 = "As Employee Name";
              break;
            case "2":
              Source2 = "As Master Alias";
              break;
          }
          remark = string.Format("For {0} {1} has been changed from {2} to {3}", (object) ForModule, (object) obj.SetupRemark, (object) Source2, (object) Source1);
        }
        else if (obj.SetupType == "EmpNameFormat" && obj.DisplayValue == "Masters")
        {
          string Source1 = string.Empty;
          string Source2 = string.Empty;
          // Only the codes FML and LFM have labels. Any other value appears as an empty string.
          if (obj.SetupValue == "FML")
            Source1 = "First Name_Middle Name_Last Name";
          else if (obj.SetupValue == "LFM")
            Source1 = "Last Name_First Name_Middle Name";
          if (obj.OldSetupValue == "FML")
            Source2 = "First Name_Middle Name_Last Name";
          else if (obj.OldSetupValue == "LFM")
            Source2 = "Last Name_First Name_Middle Name";
          remark = string.Format("For {0} {1} has been changed from {2} to {3}", (object) ForModule, (object) obj.SetupRemark, (object) Source2, (object) Source1);
        }
        else
          remark = string.Format("For {0} {1} has been changed from {2} to {3}", (object) ForModule, (object) obj.SetupRemark, (object) obj.OldSetupValue, (object) obj.SetupValue);
      }
      else if (obj.SetupType == "ProportinateBasedOn")
        remark = string.Format("For {0} {1} has been changed from {2} to {3}", (object) ForModule, (object) obj.SetupRemark, obj.OldSetupValue == "0" ? (object) "Percentage" : (object) "Days", obj.SetupValue == "0" ? (object) "Percentage" : (object) "Days");
      else if (obj.SetupType == "DedPriBasedOn")
      {
        // "NP" is labelled NetPaid and any other non-empty code NetSalary. Setting a value from
        // empty, clearing it, and changing it each produce different wording.
        if (string.IsNullOrEmpty(obj.OldSetupValue) && !string.IsNullOrEmpty(obj.SetupValue))
          remark = string.Format("For {0} {1} has been set to {2}", (object) ForModule, (object) obj.SetupRemark, obj.SetupValue == "NP" ? (object) "NetPaid" : (object) "NetSalary");
        else if (!string.IsNullOrEmpty(obj.OldSetupValue) && string.IsNullOrEmpty(obj.SetupValue))
        {
          remark = string.Format("For {0} {1} has been removed from {2}", (object) ForModule, (object) obj.SetupRemark, obj.OldSetupValue == "NP" ? (object) "NetPaid" : (object) "NetSalary");
        }
        else
        {
          // Unchanged values return an empty remark straight away, so no change is logged.
          if (!(obj.OldSetupValue != obj.SetupValue))
            return remark;
          remark = string.Format("For {0} {1} has been changed from {2} to {3}", (object) ForModule, (object) obj.SetupRemark, obj.OldSetupValue == "NP" ? (object) "NetPaid" : (object) "NetSalary", obj.SetupValue == "NP" ? (object) "NetPaid" : (object) "NetSalary");
        }
      }
      else if (obj.DisplayValue == "EmpDefaultSetting")
      {
        // The shift list is fetched fresh through a new AppSetUpManager assigned to the controller
        // field. The format places the new shift first and the old shift second.
        if (obj.SetupType == "DefaultShift" || obj.SetupType == "DefaultAltShift")
        {
          // Replaces whatever AppSetUpManager the controller held before, using the current user
          // identity.
          this.objAppSetUpManager = new AppSetUpManager(this.objSpineUserIdentity);
          List<Shifts> shiftList = this.objAppSetUpManager.GetShiftList();
          string format = "For {0} {1} has been set to {2} from {3}";
          object[] objArray = new object[4];
          objArray[0] = (object) ForModule;
          objArray[1] = (object) obj.SetupRemark;
          int num1 = 2;
          string str1;
          if (shiftList == null)
          {
            str1 = (string) null;
          }
          else
          {
            // Conversion.Val reads the leading number of the string, so "12abc" matches ShiftId
            // 12, and a non-numeric or null value becomes 0. An unmatched id gives a null code,
            // which formats as empty text.
            var source = shiftList.Where<Shifts>((Func<Shifts, bool>) (x => (double) x.ShiftId == Conversion.Val(obj.SetupValue ?? ""))).Select(x => new
            {
              ShiftCode = x.ShiftCode
            });
            str1 = source == null ? (string) null : source.FirstOrDefault()?.ShiftCode;
          }
          objArray[num1] = (object) str1;
          object[] objArray1 = objArray;
          int num2 = 3;
          string str2;
          if (shiftList == null)
          {
            str2 = (string) null;
          }
          else
          {
            var source = shiftList.Where<Shifts>((Func<Shifts, bool>) (x => (double) x.ShiftId == Conversion.Val(obj.OldSetupValue ?? ""))).Select(x => new
            {
              ShiftCode = x.ShiftCode
            });
            str2 = source == null ? (string) null : source.FirstOrDefault()?.ShiftCode;
          }
          objArray1[num2] = (object) str2;
          object[] objArray2 = objArray;
          remark = string.Format(format, objArray2);
        }
        else if (obj.SetupType == "DefaultAltShiftDay")
        {
          // Weekday codes run from 1 for Sunday to 7 for Saturday. A code outside that range gives
          // null and appears as empty text in the remark.
          List<SelectListItem> weekdays = new List<SelectListItem>();
          weekdays.Add(new SelectListItem()
          {
            Text = "Sunday",
            Value = "1"
          });
          weekdays.Add(new SelectListItem()
          {
            Text = "Monday",
            Value = "2"
          });
          weekdays.Add(new SelectListItem()
          {
            Text = "Tuesday",
            Value = "3"
          });
          weekdays.Add(new SelectListItem()
          {
            Text = "Wednesday",
            Value = "4"
          });
          weekdays.Add(new SelectListItem()
          {
            Text = "Thursday",
            Value = "5"
          });
          weekdays.Add(new SelectListItem()
          {
            Text = "Friday",
            Value = "6"
          });
          weekdays.Add(new SelectListItem()
          {
            Text = "Saturday",
            Value = "7"
          });
          // The new day is listed first and the old day after "from", matching the shift wording
          // above.
          remark = string.Format("For {0} {1} has been set to {2} from {3}", (object) ForModule, (object) obj.SetupRemark, weekdays.Where<SelectListItem>((Func<SelectListItem, bool>) (x => x.Value == obj.SetupValue)).Select<SelectListItem, string>((Func<SelectListItem, string>) (x => x.Text)).FirstOrDefault<string>(), weekdays.Where<SelectListItem>((Func<SelectListItem, bool>) (x => x.Value == obj.OldSetupValue)).Select<SelectListItem, string>((Func<SelectListItem, string>) (x => x.Text)).FirstOrDefault<string>());
        }
        else
          remark = string.Format("For {0} {1} has been changed from {2} to {3}", (object) ForModule, (object) obj.SetupRemark, obj.OldSetupValue == "0" ? (object) "Unchecked" : (object) "Checked", obj.SetupValue == "0" ? (object) "Unchecked" : (object) "Checked");
      }
      else if (obj.SetupType == "MinimumAge")
        remark = string.Format("For {0} {1} has been changed from {2} to {3}", (object) ForModule, (object) obj.SetupRemark, (object) obj.OldSetupValue, (object) obj.SetupValue);
      else if (obj.SetupType == "ServerUrl")
      {
        // ServerUrl and HdfcFileGenPath show empty values as "blank". ServerUserName and
        // ServerUserPass below leave the values out of the remark entirely.
        if (string.IsNullOrWhiteSpace(obj.SetupValue))
          obj.SetupValue = "blank";
        if (string.IsNullOrWhiteSpace(obj.OldSetupValue))
          obj.OldSetupValue = "blank";
        remark = string.Format("For {0} {1} has been changed from {2} to {3}", (object) ForModule, (object) obj.SetupRemark, (object) obj.OldSetupValue, (object) obj.SetupValue);
      }
      else if (obj.SetupType == "ServerUserName")
        remark = string.Format("For {0} {1} has been changed.", (object) ForModule, (object) obj.SetupRemark);
      else if (obj.SetupType == "ServerUserPass")
        remark = string.Format("For {0} {1} has been changed.", (object) ForModule, (object) obj.SetupRemark);
      else if (obj.SetupType == "HdfcFileGenPath")
      {
        if (string.IsNullOrWhiteSpace(obj.SetupValue))
          obj.SetupValue = "blank";
        if (string.IsNullOrWhiteSpace(obj.OldSetupValue))
          obj.OldSetupValue = "blank";
        remark = string.Format("For {0} {1} has been changed from {2} to {3}", (object) ForModule, (object) obj.SetupRemark, (object) obj.OldSetupValue, (object) obj.SetupValue);
      }
      else if (obj.SetupType == "PrefixAliasField")
      {
        // Maps stored table names to display names. A value not in the table, including "blank",
        // is shown unchanged.
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary.Add("user_info", "Company");
        dictionary.Add("empgrade", "Grade");
        dictionary.Add("empbranch", "Branch");
        dictionary.Add("empdept", "Department");
        dictionary.Add("DivisionMaster", "Division");
        dictionary.Add("EmpUnit", "Unit");
        dictionary.Add("EmpGroup", "Project");
        dictionary.Add("EmpCategory", "Category");
        Dictionary<string, string> source = dictionary;
        if (string.IsNullOrWhiteSpace(obj.SetupValue))
          obj.SetupValue = "blank";
        if (string.IsNullOrWhiteSpace(obj.OldSetupValue))
          obj.OldSetupValue = "blank";
        string str3 = source.ContainsKey(obj.SetupValue) ? source[obj.SetupValue] : obj.SetupValue;
        string str4 = source.ContainsKey(obj.OldSetupValue) ? source[obj.OldSetupValue] : obj.OldSetupValue;
        remark = string.Format("For {0} {1} has been changed from {2} to {3}", (object) ForModule, (object) obj.SetupRemark, (object) str4, (object) str3);
      }
      else if (obj.SetupType == "EmpCodePrefix")
      {
        // This branch uses the fixed text "Employee Code Prefix" instead of SetupRemark.
        if (string.IsNullOrWhiteSpace(obj.SetupValue))
          obj.SetupValue = "blank";
        if (string.IsNullOrWhiteSpace(obj.OldSetupValue))
          obj.OldSetupValue = "blank";
        remark = string.Format("For {0} Employee Code Prefix has been changed from {1} to {2}", (object) ForModule, (object) obj.OldSetupValue, (object) obj.SetupValue);
      }
      else
        remark = string.Format("For {0} {1} has been changed from {2} to {3}", (object) ForModule, (object) obj.SetupRemark, !string.IsNullOrWhiteSpace(obj.OldSetupValue) && !(obj.OldSetupValue == "0") ? (object) "Checked" : (object) "Unchecked", !string.IsNullOrWhiteSpace(obj.SetupValue) && !(obj.SetupValue == "0") ? (object) "Checked" : (object) "Unchecked");
      // Setup types not matched above use checkbox wording: a null, whitespace or "0" value is
      // Unchecked, and anything else is Checked.
      return remark;
    }
  }
}
