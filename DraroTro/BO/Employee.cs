/*
 * Gathers an employee's master details, organisation ids, tax and statutory flags, and lists of
 * related records into one object. The lists of family, groups, policies, qualifications, visas
 * and milestones have no initialiser, so they start null and must be assigned before use. The
 * international details, the personal details, the three certificate uploaders and the
 * old-employee reference are created along with the object, so their members can be written
 * straight away.
 */
using System;
using System.Collections.Generic;

namespace DraroTro.BO
{
    /// <summary>
    /// An employee (EmpInfo) with the details the pages and reports use; DraroTro.BO.EmployeeInfo holds its
    /// detail records.
    /// </summary>
    public class Employee
    {
        public string Add80D { get; set; }
        public string Add80D1 { get; set; }
        public string Add80DD { get; set; }
        public string Add80DSSR { get; set; }
        public int BankId { get; set; }
        public string BoosterVac1Certi { get; set; }
        public int BranchId { get; set; }
        /// <summary>
        /// Category, company, designation, division, group and unit ids are nullable, while bank,
        /// branch, department and grade are plain ints, so an unset value reads 0 there, not null.
        /// </summary>
        public int? CategoryID { get; set; }
        public string Checker { get; set; }
        public int ChildInHostel { get; set; }
        public string Company_name { get; set; }
        public int? Compid { get; set; }
        public int DeptId { get; set; }
        public int? DesigId { get; set; }
        public string DesigName { get; set; }
        public int? DivisionId { get; set; }
        public string EmpStatus { get; set; }
        public string Emp_Type { get; set; }
        public string EsicRemarks { get; set; }
        public int GradeId { get; set; }
        public int? GroupId { get; set; }
        /// <summary>
        /// Byte flags like this one and the Taxregime members hold small numbers, not bools.
        /// </summary>
        public byte IsAdharPanLink { get; set; }
        public string IsProfessional { get; set; }
        public string MakerCheckerType { get; set; }
        public int? MakerCode { get; set; }
        public string NRIFlag { get; set; }
        public string NameTitle { get; set; }
        public int Old_Emp_Code { get; set; }
        public string Pan_no_new { get; set; }
        public DateTime ProcessStartDt { get; set; }
        public string Reviewer { get; set; }
        public int? ReviewerCode { get; set; }
        public string SurchargeApp { get; set; }
        public decimal? TDSRate { get; set; }
        /// <summary>
        /// There is one byte member for each year pair in a name, so another year needs another
        /// member.
        /// </summary>
        public byte Taxregime_2021 { get; set; }
        public byte Taxregime_2122 { get; set; }
        public byte Taxregime_2223 { get; set; }
        public byte Taxregime_2324 { get; set; }
        public byte Taxregime_2425 { get; set; }
        public byte Taxregime_2526 { get; set; }
        public byte Taxregime_2627 { get; set; }
        public int? UnitID { get; set; }
        public string Vac1Certi { get; set; }
        public string Vac2Certi { get; set; }
        public string VaccineName { get; set; }
        public string WebFlag { get; set; }
        public string WebUserGroupIds { get; set; }
        public string br_code { get; set; }
        public int child { get; set; }
        public string dept { get; set; }
        public DateTime? do_birth { get; set; }
        public DateTime? do_join { get; set; }
        public DateTime? do_left { get; set; }
        /// <summary>
        /// Unlike the nullable do_join and do_left, this is a plain DateTime, so it reads
        /// DateTime.MinValue when unset.
        /// </summary>
        public DateTime do_resign { get; set; }
        public DateTime? dt_promot { get; set; }
        public int emp_code { get; set; }
        public string emp_name { get; set; }
        public string emp_t_code { get; set; }
        public string esic_flag { get; set; }
        public string gr_code { get; set; }
        public string lab_flag { get; set; }
        /// <summary>
        /// These list members start null until a caller assigns them.
        /// </summary>
        public List<DraroTro.BO.EmployeeInfo.FamilyMembers> lstFamily { get; set; }
        public List<GroupMultiMast> lstGroupMultiMast { get; set; }
        public List<DraroTro.BO.EmployeeInfo.Policies> lstPoliciesDetail { get; set; }
        public List<DraroTro.BO.EmployeeInfo.Qualification> lstQualification { get; set; }
        public List<DraroTro.BO.EmployeeInfo.VisaInfo> lstVisaInfo { get; set; }
        public string marital_status { get; set; }
        public string mode { get; set; }
        /// <summary>
        /// Created with each Employee, so nested values can be set without a null check.
        /// </summary>
        public DraroTro.BO.EmployeeInfo.EmpInfo_Int objEmpInfo_Int { get; set; } = new DraroTro.BO.EmployeeInfo.EmpInfo_Int();
        public DraroTro.BO.EmployeeInfo.PersonalDetail objPersonalDetails { get; set; } = new DraroTro.BO.EmployeeInfo.PersonalDetail();
        public decimal other_ame { get; set; }
        public string pan_no { get; set; }
        public string pf_flag { get; set; }
        public string pf_no { get; set; }
        public int pf_noncont { get; set; }
        public string sex { get; set; }
        public string AltEmailID { get; set; }
        public string Com_name { get; set; }
        public string Email { get; set; }
        public bool IsSupplementaryExist { get; set; }
        /// <summary>
        /// A double, unlike the decimal TDSRate and other_ame.
        /// </summary>
        public double Sec80GCapPer { get; set; }
        public string ApproveStatus { get; set; }
        public string Freeze { get; set; }
        public int? UnionId { get; set; }
        public string WebPass { get; set; }
        public int ticket_no { get; set; }
        public string photo { get; set; }
        /// <summary>
        /// Three separate uploader objects, each created up front rather than shared.
        /// </summary>
        public FileUploder CovidCertificate1 { get; set; } = new FileUploder();
        public FileUploder CovidCertificate2 { get; set; } = new FileUploder();
        public FileUploder CovidCertificate3 { get; set; } = new FileUploder();
        public List<DraroTro.BO.EmployeeInfo.MilestoneInfo> lstMilestoneInfo { get; set; }
        /// <summary>
        /// Created empty with the Employee, so EmployeeID reads 0 and EmployeeName reads null until
        /// they are filled.
        /// </summary>
        public EmployeeRef OldEmployee { get; set; } = new EmployeeRef();

        /// <summary>
        /// Code and name of another employee record (the old code an employee was moved from).
        /// </summary>
        public class EmployeeRef
        {
            /// <summary>
            /// An int code that reads 0 when unset.
            /// </summary>
            public int EmployeeID { get; set; }
            public string EmployeeName { get; set; }
        }
    }
}
