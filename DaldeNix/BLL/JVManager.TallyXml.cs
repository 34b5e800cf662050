/*
 * Turns the journal-voucher rows carried on a JvFilters object into a Tally import XML document
 * and saves it under the given folder and file name, reporting success as a bool. The document is
 * an ENVELOPE with a fixed HEADER and a BODY/IMPORTDATA section whose voucher content depends on
 * JvType: type 1 writes every ledger row into one voucher, and type 2 writes one voucher per run
 * of consecutive ledger rows sharing the same emp_t_code. Rows whose DRCR is "CC" never become
 * ledger entries. When a break-up is requested, they are read as cost-centre allocations of the
 * ledger row just before them, so the order of objJvTallyData carries meaning. All data comes from
 * the filter object, and the XmlDocument is built, saved and dropped within the one call.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using RestSharp;
using DaldeNix.BLL;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using DraroTro.BLL;
using DraroTro.BO;
using DraroTro.BO.Salary.Helpers;
using Newtonsoft.Json;
namespace DaldeNix.BLL
{
    public partial class JVManager
    {
        /// <summary>
        /// Reads voucherType, dt, Narration, catGenPaySlip, BreakUpRequired, costCategoryName and
        /// the row list objJvTallyData from objJvFilters. Returns true once the file is written.
        /// Any exception during building or saving, including a null filter, a null row list or a
        /// file-system error, is swallowed and turns into false with no detail kept. A JvType other
        /// than 1 or 2 still saves a file containing only the header and request description, and
        /// still returns true.
        /// </summary>
        public bool GenerateXMLFile(string jvString, JvFilters objJvFilters, string jvTallyXMLPath, string fileName)
        {

            // The single try covers both the XML construction and the disk write, so the bool
            // result cannot tell a bad row apart from an I/O failure.
            try
            {
                #region Generate XML File
                var output = new StringBuilder();
                XmlDocument doc = new XmlDocument();

                // A declaration with null encoding and null standalone produces a version-only
                // prolog.
                XmlDeclaration xmldecl;
                xmldecl = doc.CreateXmlDeclaration("1.0", null, null);

                // The document is still empty here, so DocumentElement is null. InsertBefore with
                // a null reference node appends, which makes the declaration the first child and
                // lets ENVELOPE follow it as the root.
                XmlElement root = doc.DocumentElement;
                doc.InsertBefore(xmldecl, root);

                // Elements are created with an empty prefix and namespace, so they serialize as
                // the bare upper-case tag names given.
                XmlElement mainNode = doc.CreateElement(string.Empty, "ENVELOPE", string.Empty);
                doc.AppendChild(mainNode);

                // HEADER holds only TALLYREQUEST with the fixed text "Import Data", and it is the
                // same for both voucher layouts.
                XmlElement mainnode2 = doc.CreateElement(string.Empty, "HEADER", string.Empty);
                mainNode.AppendChild(mainnode2);

                XmlElement mainnode3 = doc.CreateElement(string.Empty, "TALLYREQUEST", string.Empty);
                XmlText mainnode3Txt = doc.CreateTextNode("Import Data");
                mainnode3.AppendChild(mainnode3Txt);
                mainnode2.AppendChild(mainnode3);

                // BODY/IMPORTDATA is the parent for REQUESTDESC and for the REQUESTDATA element or
                // elements added below. mainnode5 stays in scope because both branches append to
                // it.
                XmlElement mainnode4 = doc.CreateElement(string.Empty, "BODY", string.Empty);
                mainNode.AppendChild(mainnode4);

                XmlElement mainnode5 = doc.CreateElement(string.Empty, "IMPORTDATA", string.Empty);
                mainnode4.AppendChild(mainnode5);

                // REQUESTDESC comes before any REQUESTDATA because it is appended to IMPORTDATA
                // first.
                XmlElement mainnode6 = doc.CreateElement(string.Empty, "REQUESTDESC", string.Empty);
                mainnode5.AppendChild(mainnode6);

                // REPORTNAME is fixed to "Vouchers" regardless of JvType.
                XmlElement mainnode7 = doc.CreateElement(string.Empty, "REPORTNAME", string.Empty);
                XmlText Node7Txt = doc.CreateTextNode("Vouchers");
                mainnode7.AppendChild(Node7Txt);
                mainnode6.AppendChild(mainnode7);

                // Type 1 builds one REQUESTDATA, one TALLYMESSAGE and one VOUCHER that receives
                // every ledger row in list order.
                if (objJvFilters.JvType == 1)
                {
                    XmlElement mainnodeRequestData = doc.CreateElement(string.Empty, "REQUESTDATA", string.Empty);
                    mainnode5.AppendChild(mainnodeRequestData);

                    XmlElement mainnodeMessage = doc.CreateElement(string.Empty, "TALLYMESSAGE", string.Empty);
                    // Declares the UDF namespace prefix on the message element as a plain
                    // attribute.
                    mainnodeMessage.SetAttribute("xmlns:UDF", "TallyUDF");
                    mainnodeRequestData.AppendChild(mainnodeMessage);

                    // The voucher type comes from voucherType and is written both as the VCHTYPE
                    // attribute and as the VOUCHERTYPENAME child, so the two always match.
                    XmlElement mainnodeVoucher = doc.CreateElement(string.Empty, "VOUCHER", string.Empty);
                    mainnodeVoucher.SetAttribute("ACTION", "Create");
                    mainnodeVoucher.SetAttribute("VCHTYPE", objJvFilters.voucherType);
                    mainnodeMessage.AppendChild(mainnodeVoucher);

                    XmlElement mainnodeDATE = doc.CreateElement(string.Empty, "DATE", string.Empty);
                    // DATE here and EFFECTIVEDATE below both use GetDateString on the same dt
                    // value, so the effective date always equals the voucher date.
                    XmlText mainnodeDATETxt = doc.CreateTextNode(GetDateString(objJvFilters.dt));
                    mainnodeDATE.AppendChild(mainnodeDATETxt);
                    mainnodeVoucher.AppendChild(mainnodeDATE);

                    XmlElement mainnodeVoucherTypename = doc.CreateElement(string.Empty, "VOUCHERTYPENAME", string.Empty);
                    XmlText mainnodeVoucherTypenameTxt = doc.CreateTextNode(objJvFilters.voucherType);
                    mainnodeVoucherTypename.AppendChild(mainnodeVoucherTypenameTxt);
                    mainnodeVoucher.AppendChild(mainnodeVoucherTypename);

                    // The CST-form elements and VCHGSTCLASS are emitted empty: they are present in
                    // the structure but carry no text.
                    XmlElement mainnodeCstFormIssueType = doc.CreateElement(string.Empty, "CSTFORMISSUETYPE", string.Empty);
                    mainnodeVoucher.AppendChild(mainnodeCstFormIssueType);

                    XmlElement mainnodeCstFormReceiveType = doc.CreateElement(string.Empty, "CSTFORMRECVETYPE", string.Empty);
                    mainnodeVoucher.AppendChild(mainnodeCstFormReceiveType);

                    // From here to ISDELETED, the flags are fixed strings: "Default" for
                    // FBTPAYMENTTYPE and "No" for the rest, except ASPAYSLIP, which follows
                    // catGenPaySlip.
                    XmlElement mainnodeFbpTtaxPaymentType = doc.CreateElement(string.Empty, "FBTPAYMENTTYPE", string.Empty);
                    XmlText mainnodeFbpTtaxPaymentTypeTxt = doc.CreateTextNode("Default");
                    mainnodeFbpTtaxPaymentType.AppendChild(mainnodeFbpTtaxPaymentTypeTxt);
                    mainnodeVoucher.AppendChild(mainnodeFbpTtaxPaymentType);

                    XmlElement mainnodeClass = doc.CreateElement(string.Empty, "VCHGSTCLASS", string.Empty);
                    mainnodeVoucher.AppendChild(mainnodeClass);

                    XmlElement mainnodeDiffActualQty = doc.CreateElement(string.Empty, "DIFFACTUALQTY", string.Empty);
                    XmlText mainnodeDiffActualQtyTxt = doc.CreateTextNode("No");
                    mainnodeDiffActualQty.AppendChild(mainnodeDiffActualQtyTxt);
                    mainnodeVoucher.AppendChild(mainnodeDiffActualQty);

                    XmlElement mainnodeAudited = doc.CreateElement(string.Empty, "AUDITED", string.Empty);
                    XmlText mainnodeAuditedTxt = doc.CreateTextNode("No");
                    mainnodeAudited.AppendChild(mainnodeAuditedTxt);
                    mainnodeVoucher.AppendChild(mainnodeAudited);

                    XmlElement mainnodeForjobCosting = doc.CreateElement(string.Empty, "FORJOBCOSTING", string.Empty);
                    XmlText mainnodeForjobCostingTxt = doc.CreateTextNode("No");
                    mainnodeForjobCosting.AppendChild(mainnodeForjobCostingTxt);
                    mainnodeVoucher.AppendChild(mainnodeForjobCosting);

                    XmlElement mainnodeIsOptional = doc.CreateElement(string.Empty, "ISOPTIONAL", string.Empty);
                    XmlText mainnodeIsOptionalTxt = doc.CreateTextNode("No");
                    mainnodeIsOptional.AppendChild(mainnodeIsOptionalTxt);
                    mainnodeVoucher.AppendChild(mainnodeIsOptional);

                    XmlElement mainnodeEffectiveDate = doc.CreateElement(string.Empty, "EFFECTIVEDATE", string.Empty);
                    XmlText mainnodeEffectiveDateTxt = doc.CreateTextNode(GetDateString(objJvFilters.dt));
                    mainnodeEffectiveDate.AppendChild(mainnodeEffectiveDateTxt);
                    mainnodeVoucher.AppendChild(mainnodeEffectiveDate);

                    XmlElement mainnodeUseForInterest = doc.CreateElement(string.Empty, "USEFORINTEREST", string.Empty);
                    XmlText mainnodeUseForInterestTxt = doc.CreateTextNode("No");
                    mainnodeUseForInterest.AppendChild(mainnodeUseForInterestTxt);
                    mainnodeVoucher.AppendChild(mainnodeUseForInterest);

                    XmlElement mainnodeUseForGainLoss = doc.CreateElement(string.Empty, "USEFORGAINLOSS", string.Empty);
                    XmlText mainnodeUseForGainLossTxt = doc.CreateTextNode("No");
                    mainnodeUseForGainLoss.AppendChild(mainnodeUseForGainLossTxt);
                    mainnodeVoucher.AppendChild(mainnodeUseForGainLoss);

                    XmlElement mainnodeUseForGodownTransfer = doc.CreateElement(string.Empty, "USEFORGODOWNTRANSFER", string.Empty);
                    XmlText mainnodeUseForGodownTransferTxt = doc.CreateTextNode("No");
                    mainnodeUseForGodownTransfer.AppendChild(mainnodeUseForGodownTransferTxt);
                    mainnodeVoucher.AppendChild(mainnodeUseForGodownTransfer);

                    XmlElement mainnodeUseForCompound = doc.CreateElement(string.Empty, "USEFORCOMPOUND", string.Empty);
                    XmlText mainnodeUseForCompoundTxt = doc.CreateTextNode("No");
                    mainnodeUseForCompound.AppendChild(mainnodeUseForCompoundTxt);
                    mainnodeVoucher.AppendChild(mainnodeUseForCompound);

                    XmlElement mainnodeIsCancelled = doc.CreateElement(string.Empty, "ISCANCELLED", string.Empty);
                    XmlText mainnodeIsCancelledTxt = doc.CreateTextNode("No");
                    mainnodeIsCancelled.AppendChild(mainnodeIsCancelledTxt);
                    mainnodeVoucher.AppendChild(mainnodeIsCancelled);

                    XmlElement mainnodeHasCashflow = doc.CreateElement(string.Empty, "HASCASHFLOW", string.Empty);
                    XmlText mainnodeHasCashflowTxt = doc.CreateTextNode("No");
                    mainnodeHasCashflow.AppendChild(mainnodeHasCashflowTxt);
                    mainnodeVoucher.AppendChild(mainnodeHasCashflow);

                    XmlElement mainnodeIsPostDated = doc.CreateElement(string.Empty, "ISPOSTDATED", string.Empty);
                    XmlText mainnodeIsPostDatedTxt = doc.CreateTextNode("No");
                    mainnodeIsPostDated.AppendChild(mainnodeIsPostDatedTxt);
                    mainnodeVoucher.AppendChild(mainnodeIsPostDated);

                    XmlElement mainnodeUseTrackingNumber = doc.CreateElement(string.Empty, "USETRACKINGNUMBER", string.Empty);
                    XmlText mainnodeUseTrackingNumberTxt = doc.CreateTextNode("No");
                    mainnodeUseTrackingNumber.AppendChild(mainnodeUseTrackingNumberTxt);
                    mainnodeVoucher.AppendChild(mainnodeUseTrackingNumber);

                    XmlElement mainnodeIsInvoice = doc.CreateElement(string.Empty, "ISINVOICE", string.Empty);
                    XmlText mainnodeIsInvoiceTxt = doc.CreateTextNode("No");
                    mainnodeIsInvoice.AppendChild(mainnodeIsInvoiceTxt);
                    mainnodeVoucher.AppendChild(mainnodeIsInvoice);

                    XmlElement mainnodeMFGJournal = doc.CreateElement(string.Empty, "MFGJOURNAL", string.Empty);
                    XmlText mainnodeMFGJournalTxt = doc.CreateTextNode("No");
                    mainnodeMFGJournal.AppendChild(mainnodeMFGJournalTxt);
                    mainnodeVoucher.AppendChild(mainnodeMFGJournal);

                    XmlElement mainnodeHasDiscounts = doc.CreateElement(string.Empty, "HASDISCOUNTS", string.Empty);
                    XmlText mainnodeHasDiscountsTxt = doc.CreateTextNode("No");
                    mainnodeHasDiscounts.AppendChild(mainnodeHasDiscountsTxt);
                    mainnodeVoucher.AppendChild(mainnodeHasDiscounts);

                    XmlElement mainnodeAsPayslip = doc.CreateElement(string.Empty, "ASPAYSLIP", string.Empty);
                    // catGenPaySlip true gives "Yes" and false gives "No". This is the only
                    // voucher-level flag that varies with input.
                    XmlText mainnodeAsPayslipTxt = doc.CreateTextNode(objJvFilters.catGenPaySlip ? "Yes" : "No");
                    mainnodeAsPayslip.AppendChild(mainnodeAsPayslipTxt);
                    mainnodeVoucher.AppendChild(mainnodeAsPayslip);

                    XmlElement mainnodeIsDeleted = doc.CreateElement(string.Empty, "ISDELETED", string.Empty);
                    XmlText mainnodeIsDeletedTxt = doc.CreateTextNode("No");
                    mainnodeIsDeleted.AppendChild(mainnodeIsDeletedTxt);
                    mainnodeVoucher.AppendChild(mainnodeIsDeleted);

                    XmlElement mainnodeNarration = doc.CreateElement(string.Empty, "NARRATION", string.Empty);
                    // Narration goes in as a text node, so any markup characters in it are escaped
                    // on save rather than becoming elements.
                    XmlText mainnodeNarrationTxt = doc.CreateTextNode(objJvFilters.Narration);
                    mainnodeNarration.AppendChild(mainnodeNarrationTxt);
                    mainnodeVoucher.AppendChild(mainnodeNarration);

                    // Only rows whose DRCR is not "CC" become ledger entries; "CC" rows are
                    // reached later through their position in the full list. The filtered ToList
                    // keeps the original order.
                    foreach (var item in objJvFilters.objJvTallyData.Where(x => x.DRCR != "CC").ToList())
                    {
                        // Each ledger row gets its own ALLLEDGERENTRIES.LIST under the voucher.
                        // Its children appear in the order they are appended below.
                        XmlElement mainnodeAllLedgerEntryList = doc.CreateElement(string.Empty, "ALLLEDGERENTRIES.LIST", string.Empty);
                        mainnodeVoucher.AppendChild(mainnodeAllLedgerEntryList);

                        XmlElement mainnodeLedgerName = doc.CreateElement(string.Empty, "LEDGERNAME", string.Empty);
                        // TallyAcName wins when non-empty; otherwise the row's Particular is used.
                        // For example, TallyAcName "" with Particular "P1" gives a ledger name of
                        // "P1".
                        XmlText mainnodeLedgerNameTxt = doc.CreateTextNode(string.IsNullOrEmpty(item.TallyAcName) ? item.Particular : item.TallyAcName);
                        mainnodeLedgerName.AppendChild(mainnodeLedgerNameTxt);
                        mainnodeAllLedgerEntryList.AppendChild(mainnodeLedgerName);

                        XmlElement mainnodeGSTClass = doc.CreateElement(string.Empty, "GSTCLASS", string.Empty);
                        mainnodeAllLedgerEntryList.AppendChild(mainnodeGSTClass);

                        XmlElement mainnodeIsDeemedPositive = doc.CreateElement(string.Empty, "ISDEEMEDPOSITIVE", string.Empty);
                        // Only DRCR exactly "DR" counts as a debit. Any other value, including
                        // null, is treated as a credit here and in AMOUNT below.
                        XmlText mainnodeIsDeemedPositiveTxt = doc.CreateTextNode(item.DRCR == "DR" ? "Yes" : "No");
                        mainnodeIsDeemedPositive.AppendChild(mainnodeIsDeemedPositiveTxt);
                        mainnodeAllLedgerEntryList.AppendChild(mainnodeIsDeemedPositive);

                        XmlElement mainnodeLedgerFromItem = doc.CreateElement(string.Empty, "LEDGERFROMITEM", string.Empty);
                        XmlText mainnodeLedgerFromItemTxt = doc.CreateTextNode("No");
                        mainnodeLedgerFromItem.AppendChild(mainnodeLedgerFromItemTxt);
                        mainnodeAllLedgerEntryList.AppendChild(mainnodeLedgerFromItem);


                        XmlElement mainnodeRemoveZeroEntries = doc.CreateElement(string.Empty, "REMOVEZEROENTRIES", string.Empty);
                        XmlText mainnodeRemoveZeroEntriesTxt = doc.CreateTextNode("No");
                        mainnodeRemoveZeroEntries.AppendChild(mainnodeRemoveZeroEntriesTxt);
                        mainnodeAllLedgerEntryList.AppendChild(mainnodeRemoveZeroEntries);

                        XmlElement mainnodeIsPartyLedger = doc.CreateElement(string.Empty, "ISPARTYLEDGER", string.Empty);
                        XmlText mainnodeIsPartyLedgerTxt = doc.CreateTextNode("No");
                        mainnodeIsPartyLedger.AppendChild(mainnodeIsPartyLedgerTxt);
                        mainnodeAllLedgerEntryList.AppendChild(mainnodeIsPartyLedger);

                        XmlElement mainnodeAmount = doc.CreateElement(string.Empty, "AMOUNT", string.Empty);
                        // Debit rows are written as DebitAmt prefixed with a minus sign, and
                        // credit rows as CreditAmt unchanged. For example, a DR row with DebitAmt
                        // "1500.00" yields "-1500.00", and a CR row with CreditAmt "1500.00"
                        // yields "1500.00".
                        XmlText mainnodeAmountTxt = doc.CreateTextNode(item.DRCR == "DR" ? "-" + item.DebitAmt : item.CreditAmt);
                        mainnodeAmount.AppendChild(mainnodeAmountTxt);
                        mainnodeAllLedgerEntryList.AppendChild(mainnodeAmount);

                        // Without BreakUpRequired, the "CC" rows are ignored entirely and each
                        // entry ends at AMOUNT.
                        if (objJvFilters.BreakUpRequired)
                        {
                            // iy is the index just after this ledger row in the full, unfiltered
                            // list, where its cost-centre rows are expected to sit. IndexOf
                            // returns the first matching position in that list.
                            var iy = objJvFilters.objJvTallyData.IndexOf(item) + 1;

                            // The Count check stops a read past the end when the ledger row is
                            // last. The allocation block is created only if at least one "CC" row
                            // immediately follows, so a ledger row with none gets no
                            // CATEGORYALLOCATIONS.LIST.
                            if (objJvFilters.objJvTallyData.Count != iy && objJvFilters.objJvTallyData[iy] != null && objJvFilters.objJvTallyData[iy].DRCR == "CC")
                            {
                                // The category element is built detached and attached to the entry
                                // only after its cost-centre children are collected.
                                XmlElement mainnodeCategoryAllocateList = doc.CreateElement(string.Empty, "CATEGORYALLOCATIONS.LIST", string.Empty);

                                XmlElement mainnodeCategory = doc.CreateElement(string.Empty, "CATEGORY", string.Empty);
                                // The category name is costCategoryName when set, otherwise the
                                // ledger row's own CostCenter. One category wraps all the
                                // following cost-centre rows.
                                XmlText mainnodeCategoryTxt = doc.CreateTextNode(string.IsNullOrEmpty(objJvFilters.costCategoryName) ? item.CostCenter : objJvFilters.costCategoryName);
                                mainnodeCategory.AppendChild(mainnodeCategoryTxt);
                                mainnodeCategoryAllocateList.AppendChild(mainnodeCategory);

                                // Consumes the consecutive run of "CC" rows after the ledger row,
                                // stopping at the first non-"CC" row, a null entry or the end of
                                // the list. For example, rows [L1 DR, CC a, CC b, L2 CR] give L1
                                // one category with cost centres a and b, and give L2 none because
                                // nothing follows it.
                                while (objJvFilters.objJvTallyData.Count != iy && objJvFilters.objJvTallyData[iy] != null && objJvFilters.objJvTallyData[iy].DRCR == "CC")
                                {

                                    // One COSTCENTREALLOCATIONS.LIST is built per "CC" row,
                                    // holding that row's CostCenter as NAME plus its amount.
                                    XmlElement mainnodeCostCentreList = doc.CreateElement(string.Empty, "COSTCENTREALLOCATIONS.LIST", string.Empty);

                                    XmlElement mainnodeCostName = doc.CreateElement(string.Empty, "NAME", string.Empty);
                                    XmlText mainnodeCostNameTxt = doc.CreateTextNode(objJvFilters.objJvTallyData[iy].CostCenter);
                                    mainnodeCostName.AppendChild(mainnodeCostNameTxt);
                                    mainnodeCostCentreList.AppendChild(mainnodeCostName);

                                    XmlElement mainnodeCatAmount = doc.CreateElement(string.Empty, "AMOUNT", string.Empty);
                                    // A cost-centre row's sign is chosen by whether CreditAmt is
                                    // empty, not by its DRCR. Null or empty CreditAmt gives
                                    // DebitAmt prefixed with "-", otherwise CreditAmt as is. For
                                    // example, CreditAmt "" with DebitAmt "700" gives "-700".
                                    XmlText mainnodeCatAmountTxt = doc.CreateTextNode(string.IsNullOrEmpty(objJvFilters.objJvTallyData[iy].CreditAmt) ? "-" + objJvFilters.objJvTallyData[iy].DebitAmt : objJvFilters.objJvTallyData[iy].CreditAmt);
                                    mainnodeCatAmount.AppendChild(mainnodeCatAmountTxt);
                                    mainnodeCostCentreList.AppendChild(mainnodeCatAmount);

                                    mainnodeCategoryAllocateList.AppendChild(mainnodeCostCentreList);
                                    // Advancing iy moves to the next candidate row. The outer
                                    // foreach is unaffected because it walks the separate filtered
                                    // list.
                                    iy++;
                                }
                                // The category block is attached after AMOUNT, so allocations are
                                // always the last child of the ledger entry.
                                mainnodeAllLedgerEntryList.AppendChild(mainnodeCategoryAllocateList);
                            }
                        }


                    }
                }
                else if (objJvFilters.JvType == 2)
                {
                    // Type 2 filters the ledger rows once and indexes them, because the grouping
                    // below compares each row with the next one by position.
                    var allLedgerAccount = objJvFilters.objJvTallyData.Where(x => x.DRCR != "CC").ToList();

                    // j is the index of the first row of the next voucher. The inner loop rewrites
                    // j to the last row it consumed, and the for's j++ then moves to the row after
                    // that group.
                    for (int j = 0; j < allLedgerAccount.Count; j++)
                    {
                        // In this layout each voucher gets its own REQUESTDATA and TALLYMESSAGE
                        // under IMPORTDATA, rather than all sharing one as in type 1.
                        XmlElement mainnodeRequestData = doc.CreateElement(string.Empty, "REQUESTDATA", string.Empty);
                        mainnode5.AppendChild(mainnodeRequestData);

                        XmlElement mainnodeMessage = doc.CreateElement(string.Empty, "TALLYMESSAGE", string.Empty);
                        mainnodeMessage.SetAttribute("xmlns:UDF", "TallyUDF");
                        mainnodeRequestData.AppendChild(mainnodeMessage);

                        // The voucher header from here to NARRATION is built the same way as in
                        // type 1, once per group.
                        XmlElement mainnodeVoucher = doc.CreateElement(string.Empty, "VOUCHER", string.Empty);
                        mainnodeVoucher.SetAttribute("ACTION", "Create");
                        mainnodeVoucher.SetAttribute("VCHTYPE", objJvFilters.voucherType);
                        mainnodeMessage.AppendChild(mainnodeVoucher);

                        XmlElement mainnodeDATE = doc.CreateElement(string.Empty, "DATE", string.Empty);
                        XmlText mainnodeDATETxt = doc.CreateTextNode(GetDateString(objJvFilters.dt));
                        mainnodeDATE.AppendChild(mainnodeDATETxt);
                        mainnodeVoucher.AppendChild(mainnodeDATE);

                        XmlElement mainnodeVoucherTypename = doc.CreateElement(string.Empty, "VOUCHERTYPENAME", string.Empty);
                        XmlText mainnodeVoucherTypenameTxt = doc.CreateTextNode(objJvFilters.voucherType);
                        mainnodeVoucherTypename.AppendChild(mainnodeVoucherTypenameTxt);
                        mainnodeVoucher.AppendChild(mainnodeVoucherTypename);

                        XmlElement mainnodeCstFormIssueType = doc.CreateElement(string.Empty, "CSTFORMISSUETYPE", string.Empty);
                        mainnodeVoucher.AppendChild(mainnodeCstFormIssueType);

                        XmlElement mainnodeCstFormReceiveType = doc.CreateElement(string.Empty, "CSTFORMRECVETYPE", string.Empty);
                        mainnodeVoucher.AppendChild(mainnodeCstFormReceiveType);

                        XmlElement mainnodeFbpTtaxPaymentType = doc.CreateElement(string.Empty, "FBTPAYMENTTYPE", string.Empty);
                        XmlText mainnodeFbpTtaxPaymentTypeTxt = doc.CreateTextNode("Default");
                        mainnodeFbpTtaxPaymentType.AppendChild(mainnodeFbpTtaxPaymentTypeTxt);
                        mainnodeVoucher.AppendChild(mainnodeFbpTtaxPaymentType);

                        XmlElement mainnodeClass = doc.CreateElement(string.Empty, "VCHGSTCLASS", string.Empty);
                        mainnodeVoucher.AppendChild(mainnodeClass);

                        XmlElement mainnodeDiffActualQty = doc.CreateElement(string.Empty, "DIFFACTUALQTY", string.Empty);
                        XmlText mainnodeDiffActualQtyTxt = doc.CreateTextNode("No");
                        mainnodeDiffActualQty.AppendChild(mainnodeDiffActualQtyTxt);
                        mainnodeVoucher.AppendChild(mainnodeDiffActualQty);

                        XmlElement mainnodeAudited = doc.CreateElement(string.Empty, "AUDITED", string.Empty);
                        XmlText mainnodeAuditedTxt = doc.CreateTextNode("No");
                        mainnodeAudited.AppendChild(mainnodeAuditedTxt);
                        mainnodeVoucher.AppendChild(mainnodeAudited);

                        XmlElement mainnodeForjobCosting = doc.CreateElement(string.Empty, "FORJOBCOSTING", string.Empty);
                        XmlText mainnodeForjobCostingTxt = doc.CreateTextNode("No");
                        mainnodeForjobCosting.AppendChild(mainnodeForjobCostingTxt);
                        mainnodeVoucher.AppendChild(mainnodeForjobCosting);

                        XmlElement mainnodeIsOptional = doc.CreateElement(string.Empty, "ISOPTIONAL", string.Empty);
                        XmlText mainnodeIsOptionalTxt = doc.CreateTextNode("No");
                        mainnodeIsOptional.AppendChild(mainnodeIsOptionalTxt);
                        mainnodeVoucher.AppendChild(mainnodeIsOptional);

                        XmlElement mainnodeEffectiveDate = doc.CreateElement(string.Empty, "EFFECTIVEDATE", string.Empty);
                        XmlText mainnodeEffectiveDateTxt = doc.CreateTextNode(GetDateString(objJvFilters.dt));
                        mainnodeEffectiveDate.AppendChild(mainnodeEffectiveDateTxt);
                        mainnodeVoucher.AppendChild(mainnodeEffectiveDate);

                        XmlElement mainnodeUseForInterest = doc.CreateElement(string.Empty, "USEFORINTEREST", string.Empty);
                        XmlText mainnodeUseForInterestTxt = doc.CreateTextNode("No");
                        mainnodeUseForInterest.AppendChild(mainnodeUseForInterestTxt);
                        mainnodeVoucher.AppendChild(mainnodeUseForInterest);

                        XmlElement mainnodeUseForGainLoss = doc.CreateElement(string.Empty, "USEFORGAINLOSS", string.Empty);
                        XmlText mainnodeUseForGainLossTxt = doc.CreateTextNode("No");
                        mainnodeUseForGainLoss.AppendChild(mainnodeUseForGainLossTxt);
                        mainnodeVoucher.AppendChild(mainnodeUseForGainLoss);

                        XmlElement mainnodeUseForGodownTransfer = doc.CreateElement(string.Empty, "USEFORGODOWNTRANSFER", string.Empty);
                        XmlText mainnodeUseForGodownTransferTxt = doc.CreateTextNode("No");
                        mainnodeUseForGodownTransfer.AppendChild(mainnodeUseForGodownTransferTxt);
                        mainnodeVoucher.AppendChild(mainnodeUseForGodownTransfer);

                        XmlElement mainnodeUseForCompound = doc.CreateElement(string.Empty, "USEFORCOMPOUND", string.Empty);
                        XmlText mainnodeUseForCompoundTxt = doc.CreateTextNode("No");
                        mainnodeUseForCompound.AppendChild(mainnodeUseForCompoundTxt);
                        mainnodeVoucher.AppendChild(mainnodeUseForCompound);

                        XmlElement mainnodeIsCancelled = doc.CreateElement(string.Empty, "ISCANCELLED", string.Empty);
                        XmlText mainnodeIsCancelledTxt = doc.CreateTextNode("No");
                        mainnodeIsCancelled.AppendChild(mainnodeIsCancelledTxt);
                        mainnodeVoucher.AppendChild(mainnodeIsCancelled);

                        XmlElement mainnodeHasCashflow = doc.CreateElement(string.Empty, "HASCASHFLOW", string.Empty);
                        XmlText mainnodeHasCashflowTxt = doc.CreateTextNode("No");
                        mainnodeHasCashflow.AppendChild(mainnodeHasCashflowTxt);
                        mainnodeVoucher.AppendChild(mainnodeHasCashflow);

                        XmlElement mainnodeIsPostDated = doc.CreateElement(string.Empty, "ISPOSTDATED", string.Empty);
                        XmlText mainnodeIsPostDatedTxt = doc.CreateTextNode("No");
                        mainnodeIsPostDated.AppendChild(mainnodeIsPostDatedTxt);
                        mainnodeVoucher.AppendChild(mainnodeIsPostDated);

                        XmlElement mainnodeUseTrackingNumber = doc.CreateElement(string.Empty, "USETRACKINGNUMBER", string.Empty);
                        XmlText mainnodeUseTrackingNumberTxt = doc.CreateTextNode("No");
                        mainnodeUseTrackingNumber.AppendChild(mainnodeUseTrackingNumberTxt);
                        mainnodeVoucher.AppendChild(mainnodeUseTrackingNumber);

                        XmlElement mainnodeIsInvoice = doc.CreateElement(string.Empty, "ISINVOICE", string.Empty);
                        XmlText mainnodeIsInvoiceTxt = doc.CreateTextNode("No");
                        mainnodeIsInvoice.AppendChild(mainnodeIsInvoiceTxt);
                        mainnodeVoucher.AppendChild(mainnodeIsInvoice);

                        XmlElement mainnodeMFGJournal = doc.CreateElement(string.Empty, "MFGJOURNAL", string.Empty);
                        XmlText mainnodeMFGJournalTxt = doc.CreateTextNode("No");
                        mainnodeMFGJournal.AppendChild(mainnodeMFGJournalTxt);
                        mainnodeVoucher.AppendChild(mainnodeMFGJournal);

                        XmlElement mainnodeHasDiscounts = doc.CreateElement(string.Empty, "HASDISCOUNTS", string.Empty);
                        XmlText mainnodeHasDiscountsTxt = doc.CreateTextNode("No");
                        mainnodeHasDiscounts.AppendChild(mainnodeHasDiscountsTxt);
                        mainnodeVoucher.AppendChild(mainnodeHasDiscounts);

                        XmlElement mainnodeAsPayslip = doc.CreateElement(string.Empty, "ASPAYSLIP", string.Empty);
                        XmlText mainnodeAsPayslipTxt = doc.CreateTextNode(objJvFilters.catGenPaySlip ? "Yes" : "No");
                        mainnodeAsPayslip.AppendChild(mainnodeAsPayslipTxt);
                        mainnodeVoucher.AppendChild(mainnodeAsPayslip);

                        XmlElement mainnodeIsDeleted = doc.CreateElement(string.Empty, "ISDELETED", string.Empty);
                        XmlText mainnodeIsDeletedTxt = doc.CreateTextNode("No");
                        mainnodeIsDeleted.AppendChild(mainnodeIsDeletedTxt);
                        mainnodeVoucher.AppendChild(mainnodeIsDeleted);

                        XmlElement mainnodeNarration = doc.CreateElement(string.Empty, "NARRATION", string.Empty);
                        XmlText mainnodeNarrationTxt = doc.CreateTextNode(objJvFilters.Narration);
                        mainnodeNarration.AppendChild(mainnodeNarrationTxt);
                        mainnodeVoucher.AppendChild(mainnodeNarration);

                        // This layout adds a second VOUCHERTYPENAME element after NARRATION,
                        // carrying the same voucherType text as the first one.
                        XmlElement mainnodeVoucherType = doc.CreateElement(string.Empty, "VOUCHERTYPENAME", string.Empty);
                        XmlText mainnodeVoucherTypeTxt = doc.CreateTextNode(objJvFilters.voucherType);
                        mainnodeVoucherType.AppendChild(mainnodeVoucherTypeTxt);
                        mainnodeVoucher.AppendChild(mainnodeVoucherType);

                        // Starts at the group's first row and keeps adding ledger entries to the
                        // same voucher while consecutive rows share emp_t_code. The try block at
                        // the end of each pass decides when to stop.
                        for (int i = j; i < allLedgerAccount.Count; i++)
                        {
                            XmlElement mainnodeAllLedgerEntryList = doc.CreateElement(string.Empty, "ALLLEDGERENTRIES.LIST", string.Empty);
                            mainnodeVoucher.AppendChild(mainnodeAllLedgerEntryList);

                            XmlElement mainnodeLedgerName = doc.CreateElement(string.Empty, "LEDGERNAME", string.Empty);
                            // Uses the same naming rule as type 1: TallyAcName when non-empty,
                            // otherwise Particular.
                            XmlText mainnodeLedgerNameTxt = doc.CreateTextNode(string.IsNullOrEmpty(allLedgerAccount[i].TallyAcName) ? allLedgerAccount[i].Particular : allLedgerAccount[i].TallyAcName);
                            mainnodeLedgerName.AppendChild(mainnodeLedgerNameTxt);
                            mainnodeAllLedgerEntryList.AppendChild(mainnodeLedgerName);

                            XmlElement mainnodeGSTClass = doc.CreateElement(string.Empty, "GSTCLASS", string.Empty);
                            mainnodeAllLedgerEntryList.AppendChild(mainnodeGSTClass);

                            XmlElement mainnodeIsDeemedPositive = doc.CreateElement(string.Empty, "ISDEEMEDPOSITIVE", string.Empty);
                            XmlText mainnodeIsDeemedPositiveTxt = doc.CreateTextNode(allLedgerAccount[i].DRCR == "DR" ? "Yes" : "No");
                            mainnodeIsDeemedPositive.AppendChild(mainnodeIsDeemedPositiveTxt);
                            mainnodeAllLedgerEntryList.AppendChild(mainnodeIsDeemedPositive);

                            XmlElement mainnodeLedgerFromItem = doc.CreateElement(string.Empty, "LEDGERFROMITEM", string.Empty);
                            XmlText mainnodeLedgerFromItemTxt = doc.CreateTextNode("No");
                            mainnodeLedgerFromItem.AppendChild(mainnodeLedgerFromItemTxt);
                            mainnodeAllLedgerEntryList.AppendChild(mainnodeLedgerFromItem);


                            XmlElement mainnodeRemoveZeroEntries = doc.CreateElement(string.Empty, "REMOVEZEROENTRIES", string.Empty);
                            XmlText mainnodeRemoveZeroEntriesTxt = doc.CreateTextNode("No");
                            mainnodeRemoveZeroEntries.AppendChild(mainnodeRemoveZeroEntriesTxt);
                            mainnodeAllLedgerEntryList.AppendChild(mainnodeRemoveZeroEntries);

                            XmlElement mainnodeIsPartyLedger = doc.CreateElement(string.Empty, "ISPARTYLEDGER", string.Empty);
                            XmlText mainnodeIsPartyLedgerTxt = doc.CreateTextNode("No");
                            mainnodeIsPartyLedger.AppendChild(mainnodeIsPartyLedgerTxt);
                            mainnodeAllLedgerEntryList.AppendChild(mainnodeIsPartyLedger);

                            XmlElement mainnodeAmount = doc.CreateElement(string.Empty, "AMOUNT", string.Empty);
                            // Uses the same sign rule as type 1: "DR" rows become DebitAmt
                            // prefixed with "-", and all others use CreditAmt.
                            XmlText mainnodeAmountTxt = doc.CreateTextNode(allLedgerAccount[i].DRCR == "DR" ? "-" + allLedgerAccount[i].DebitAmt : allLedgerAccount[i].CreditAmt);
                            mainnodeAmount.AppendChild(mainnodeAmountTxt);
                            mainnodeAllLedgerEntryList.AppendChild(mainnodeAmount);

                            // Break-up works as in type 1. The ledger row is located in the full
                            // list through allLedgerAccount[i], and the "CC" rows following it
                            // there are the ones nested.
                            if (objJvFilters.BreakUpRequired)
                            {
                                // iy is computed against objJvTallyData, not allLedgerAccount,
                                // because the "CC" rows were filtered out of the latter.
                                var iy = objJvFilters.objJvTallyData.IndexOf(allLedgerAccount[i]) + 1;

                                if (objJvFilters.objJvTallyData.Count != iy && objJvFilters.objJvTallyData[iy] != null && objJvFilters.objJvTallyData[iy].DRCR == "CC")
                                {
                                    XmlElement mainnodeCategoryAllocateList = doc.CreateElement(string.Empty, "CATEGORYALLOCATIONS.LIST", string.Empty);

                                    XmlElement mainnodeCategory = doc.CreateElement(string.Empty, "CATEGORY", string.Empty);
                                    // The category text falls back to this ledger row's CostCenter
                                    // when costCategoryName is empty.
                                    XmlText mainnodeCategoryTxt = doc.CreateTextNode(string.IsNullOrEmpty(objJvFilters.costCategoryName) ? allLedgerAccount[i].CostCenter : objJvFilters.costCategoryName);
                                    mainnodeCategory.AppendChild(mainnodeCategoryTxt);
                                    mainnodeCategoryAllocateList.AppendChild(mainnodeCategory);

                                    // Collects the run of "CC" rows directly after the ledger row,
                                    // stopping at the end of the list, a null entry or a non-"CC"
                                    // row.
                                    while (objJvFilters.objJvTallyData.Count != iy && objJvFilters.objJvTallyData[iy] != null && objJvFilters.objJvTallyData[iy].DRCR == "CC")
                                    {

                                        XmlElement mainnodeCostCentreList = doc.CreateElement(string.Empty, "COSTCENTREALLOCATIONS.LIST", string.Empty);

                                        XmlElement mainnodeCostName = doc.CreateElement(string.Empty, "NAME", string.Empty);
                                        XmlText mainnodeCostNameTxt = doc.CreateTextNode(objJvFilters.objJvTallyData[iy].CostCenter);
                                        mainnodeCostName.AppendChild(mainnodeCostNameTxt);
                                        mainnodeCostCentreList.AppendChild(mainnodeCostName);

                                        XmlElement mainnodeCatAmount = doc.CreateElement(string.Empty, "AMOUNT", string.Empty);
                                        // Cost-centre amounts take CreditAmt when it is non-empty,
                                        // otherwise DebitAmt prefixed with "-".
                                        XmlText mainnodeCatAmountTxt = doc.CreateTextNode(string.IsNullOrEmpty(objJvFilters.objJvTallyData[iy].CreditAmt) ? "-" + objJvFilters.objJvTallyData[iy].DebitAmt : objJvFilters.objJvTallyData[iy].CreditAmt);
                                        mainnodeCatAmount.AppendChild(mainnodeCatAmountTxt);
                                        mainnodeCostCentreList.AppendChild(mainnodeCatAmount);

                                        mainnodeCategoryAllocateList.AppendChild(mainnodeCostCentreList);
                                        iy++;
                                    }
                                    mainnodeAllLedgerEntryList.AppendChild(mainnodeCategoryAllocateList);
                                }
                            }
                            // Reading row i+1 throws once i is the last ledger row, and the catch
                            // turns that into the normal end of the final group.
                            try
                            {
                                // The group continues only when this row and the next both have a
                                // non-blank emp_t_code and the two are equal under ordinal string
                                // comparison. A blank code on row i short-circuits before row i+1
                                // is read. Rows without emp_t_code therefore each get a voucher of
                                // their own. For example, codes E1, E1, E2, blank give three
                                // vouchers: rows 0–1, row 2 and row 3.
                                if (!string.IsNullOrWhiteSpace(allLedgerAccount[i].emp_t_code) && !string.IsNullOrWhiteSpace(allLedgerAccount[i + 1].emp_t_code) && allLedgerAccount[i].emp_t_code == allLedgerAccount[i + 1].emp_t_code)
                                {
                                    // Marks the next row as part of this voucher; continue lets
                                    // the inner for's i++ move to it.
                                    j = i + 1;
                                    continue;
                                }
                                // The group ends at i. Setting j to i means the outer loop's j++
                                // starts the next voucher at i + 1.
                                j = i;
                                break;
                            }
                            catch (Exception)
                            {
                                // Reached when row i+1 does not exist. Ending the group at i makes
                                // the outer j++ reach Count and finish when i was the last row.
                                j = i;
                                break;
                            }
                        }
                    }
                }
                // CreateDirectory also builds any missing parent folders, so a nested output path
                // works on first use.
                if (!System.IO.Directory.Exists(jvTallyXMLPath))
                    System.IO.Directory.CreateDirectory(jvTallyXMLPath);
                // The folder and file name are joined by plain concatenation with no separator
                // inserted, so jvTallyXMLPath must already end with one. For example, "D:\\Jv\\"
                // with "a.xml" gives "D:\\Jv\\a.xml". Save creates the file or overwrites an
                // existing one of that name.
                doc.Save(jvTallyXMLPath + fileName);
                // true means only that the document was serialized to the file.
                return true;
                #endregion
            }
            catch (Exception)
            {
                // The caller receives only false. The exception itself is neither logged nor
                // rethrown here.
                return false;
            }
        }
    }


}
