/*
 * Zeroes one statutory entry in a salary structure grid. It looks up the column code set up for a
 * given name, turns that code into a row and a grid column, and replaces that cell's formula with
 * a plain zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using DraroTro.BLL;
using DraroTro.BO;
using SpinePayDAL = SpinePayCommon.DAL;
using System.Data;
using SalaryBLL = DaldeNix.BLL;

using FarPoint.Web.Spread;
using System.Data.Common;
using FarPoint.Web.Spread.Model;
using FarPoint.Web.Spread.Cells;
using System.Windows;
using dll = SpineEssData;
using BLL = SpineDBHelper;
using RestSharp;
using Newtonsoft.Json.Linq;
using SylaTec;
using defs= DaldeNix.DAL;
using DraroTro.DAL;

namespace DaldeNix.BLL
{
    public partial class SalaryStructureManager
    {

        private void ResetStatutoryValue(dynamic sp, List<ColumnSetup> lstColumnSetup, string colName)
        {
            // If no setup matches, col is empty and the sheet is left unchanged.
            string col = lstColumnSetup.Where(a => a.SetupName == colName).FirstOrDefault()?.col_code ?? "";
            if (!string.IsNullOrEmpty(col))
            {
                // The digits after the first character are a one-based row, so "a3" means row
                // index 2; non-numeric digits make Convert throw.
                int c = Convert.ToInt32(col.Substring(1, col.Length - 1)) - 1;
                string sCol = col.Substring(0, 1);
                // The prefix picks grid column 1, 3 or 5; any other prefix changes nothing.
                if (sCol == "a")
                {
                    // The formula is cleared so the cell keeps the literal zero.
                    sp.Sheets[0].Cells[c, 1].Formula = "";
                    sp.Sheets[0].Cells[c, 1].Value = 0;
                }
                else if (sCol == "d")
                {
                    sp.Sheets[0].Cells[c, 3].Formula = "";
                    sp.Sheets[0].Cells[c, 3].Value = 0;
                }
                else if (sCol == "v")
                {
                    sp.Sheets[0].Cells[c, 5].Formula = "";
                    sp.Sheets[0].Cells[c, 5].Value = 0;
                }
            }
        }
    }
}
