-- Rows a first start needs: the company (connection SPINE), the admin user, the menus that the
-- controllers MenuAccessFilter and OnActionFilter attributes name, with full rights for the admin
-- group (GroupId 1), the current salary month (December 2026, unlocked), the settings (AppSetUp)
-- the screens and jobs read, and one employee with a salary structure to work on.
-- Admin sign-in: company code SPINE, user admin, password admin123. The password is stored as
-- GlobalFunctions.SpineEncrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), "admin123"),
-- the value the sign-in code decrypts with SpineDecrypt and compares.

INSERT INTO user_info (Compid, com_name, CompCode, CompAlias, IsDefault, IsRetire, PayNxNo, UpgradeVersion) VALUES (1, 'My Company', 'SPINE', 'SPINE', 1, 0, '11.0.0.0', '11.0.0.0');

INSERT INTO UA_UserMaster (UserId, UserName, UserPass, GroupId, UserMapId) VALUES (1, 'admin', 'VLMrCfor4uJzSVa4ygjnMQ==', 1, 1);

INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (1, 'Application Settings', 'AppSettings', 'Config', 'Index', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (2, 'Company', 'PayMaster', 'Company', 'List', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (6, 'Users', 'Menu', 'Users', 'List', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (41, 'Employee Master', 'PayMaster', 'EmployeeMaster', 'List', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (49, 'Leave Utility', 'LeaveMaster', 'LeaveUtility', 'Index', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (50, 'Leave Report', 'LeaveMaster', 'LeaveReport', 'Index', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (64, 'Salary Structure', 'PaySalary', 'SalaryStructureMultiple', 'Index', 'type=s', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (71, 'Monthly Payslip', 'PaySalary', 'PrintPayslip1', 'Index', 'payType=m', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (72, 'Yearly Payslip', 'PaySalary', 'PrintPayslip1', 'Index', 'payType=y', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (73, 'Delete Payslip', 'PaySalary', 'PrintPayslip1', 'Index', 'payDel=1', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (81, 'Tax Projection', 'TaxManager', 'TaxProjector', 'Index', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (82, 'Transfer TDS (flat 20%)', 'TaxManager', 'TaxProjector', '', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (98, 'JV', 'PaySalary', 'JV', 'Index', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (100, 'Run Supplementary', 'PaySalary', 'Supplementary', 'Run', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (101, 'Edit Supplementary', 'PaySalary', 'Supplementary', 'Edit', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (102, 'Delete Supplementary', 'PaySalary', 'Supplementary', 'Delete', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (104, 'Final Settlement', 'PaySalary', 'FinalSettlement', 'Index', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (106, 'Final Settlement Data', 'PaySalary', 'FinalSettlement', '', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (110, 'Employee CTC', 'EmpCTC', 'CTC', 'Index', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (120, 'Supplementary Payslip', 'PaySalary', 'PrintPayslip1', 'Index', 'payType=s', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (133, 'Salary Structure Maker', 'PaySalary', 'SalaryStructureMultiple', 'Index', 'type=p&makerCheckerType=M', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (147, 'Employee Maker', 'PayMaster', 'EmployeeMaster', 'MakerList', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (148, 'Employee Checker', 'PayMaster', 'EmployeeMaster', 'CheckerList', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (149, 'Salary Structure Checker', 'PaySalary', 'SalaryStructureMultiple', 'Index', 'type=p&makerCheckerType=C', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (152, 'Budget Settings', 'AppSettings', 'Config', 'Budget', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (154, 'Arrears Payslip', 'PaySalary', 'PrintPayslip1', 'Index', 'payType=a', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (166, 'Nominee Report', 'PayMaster', 'NomineeReport', 'Report', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (168, 'Salary Payment', 'PaySalary', 'SalaryPayment', 'List', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (169, 'Salary Payment Authorise', 'PaySalary', 'SalaryPayment', 'ManagePayment', 'type=auth', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (170, 'Salary Payment Make', 'PaySalary', 'SalaryPayment', 'ManagePayment', 'type=make', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (189, 'Merge Masters', 'PayMaster', 'MergeCCMaster', 'Index', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (195, 'Employee Reviewer', 'PayMaster', 'EmployeeMaster', 'ReviewerList', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (196, 'Salary Structure Reviewer', 'PaySalary', 'SalaryStructureMultiple', 'Index', 'type=p&makerCheckerType=R', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (197, 'Form 12BAA', 'TaxManager', 'Form12BAA', 'Index', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (200, 'Company Settings', 'AppSettings', 'Config', 'Company', '', 'Y');

INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 1, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 2, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 6, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 41, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 49, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 50, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 64, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 71, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 72, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 73, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 81, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 82, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 98, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 100, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 101, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 102, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 104, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 106, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 110, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 120, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 133, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 147, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 148, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 149, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 152, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 154, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 166, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 168, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 169, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 170, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 189, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 195, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 196, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 197, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 200, 1, 1, 1, 1, 1);

INSERT INTO month (mnth, year, tot_day, wkly_off, paidholiday, lock_st, status, DTFrom, DTto, DtFrom1, DtTo1) VALUES (12, 2026, 31, 0, 0, 'N', 0, '2026-12-01', '2026-12-31', '2026-12-01', '2026-12-31');

INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('BudgExpenditure', 'Budget', '0', '0', 'Budg Expenditure', NULL, 1, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('BudgExpenditureAmt', 'Budget', '0', '0', 'Budg Expenditure Amt', NULL, 2, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('BudgExpenditure_Email', 'Budget', '0', '0', 'Budg Expenditure Email', NULL, 3, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('BudgExpenditure_Restrict', 'Budget', '0', '0', 'Budg Expenditure Restrict', NULL, 4, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('BudgWorkForceCount', 'Budget', '0', '0', 'Budg Work Force Count', NULL, 5, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('DoNotCheckOwnerPAN', 'Form16', '0', '0', 'Do Not Check Owner PAN', NULL, 1, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('EmpTANForm16', 'Form16', '0', '0', 'Emp TANForm16', NULL, 2, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('EmpTANForm16Field', 'Form16', '', '', 'Emp TANForm16 Field', NULL, 3, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('ExcludePrevJobAcc', 'Form16', '0', '0', 'Exclude Prev Job Acc', NULL, 4, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('Form16Date', 'Form16', '0', '0', 'Form16 Date', NULL, 5, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('HRAExemption', 'Form16', '0', '0', 'HRAExemption', NULL, 6, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('IncPrevSalForm24Q', 'Form16', '0', '0', 'Inc Prev Sal Form24 Q', NULL, 7, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('IncRoundRs10', 'Form16', '0', '0', 'Inc Round Rs10', NULL, 8, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('IncludeDAforAcc', 'Form16', '0', '0', 'Include DAfor Acc', NULL, 9, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('PrevJob', 'Form16', '0', '0', 'Prev Job', NULL, 10, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('PrintPCCompName', 'Form16', '0', '0', 'Print PCComp Name', NULL, 11, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('PrintSection10', 'Form16', '0', '0', 'Print Section10', NULL, 12, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('RestrictDed80G', 'Form16', '0', '0', 'Restrict Ded80 G', NULL, 13, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('RestrictInvest', 'Form16', '0', '0', 'Restrict Invest', NULL, 14, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('TdsRndOff', 'Form16', '0', '0', 'Tds Rnd Off', NULL, 15, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('AbsLeaveType', 'Leave', '', '', 'Abs Leave Type', NULL, 1, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('LeaveRoundOff', 'Leave', '0', '0', 'Leave Round Off', NULL, 2, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('PriviledgeLeave', 'Leave', '0', '0', 'Priviledge Leave', NULL, 3, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('SickLeave', 'Leave', '0', '0', 'Sick Leave', NULL, 4, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('CasualLeave', 'Leave', '0', '0', 'Casual Leave', NULL, 5, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('OtherLeave', 'Leave', '0', '0', 'Other Leave', NULL, 6, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('L1Leave', 'Leave', '0', '0', 'L1 Leave', NULL, 7, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('L2Leave', 'Leave', '0', '0', 'L2 Leave', NULL, 8, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('L3Leave', 'Leave', '0', '0', 'L3 Leave', NULL, 9, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('L4Leave', 'Leave', '0', '0', 'L4 Leave', NULL, 10, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('L5Leave', 'Leave', '0', '0', 'L5 Leave', NULL, 11, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('DontDeductInterest', 'Loan', '0', '0', 'Dont Deduct Interest', NULL, 1, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('LoanProcessDate', 'Loan', '0', '0', 'Loan Process Date', NULL, 2, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('CompWiseLetterTemplate', 'Masters', '0', '0', 'Comp Wise Letter Template', NULL, 1, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('ConfirmDays', 'Masters', '0', '0', 'Confirm Days', NULL, 2, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('ConfirmMonths', 'Masters', '0', '0', 'Confirm Months', NULL, 3, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('DefaultCurrency', 'Masters', '', '', 'Default Currency', NULL, 4, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('EmpCodeLength', 'Masters', '', '', 'Emp Code Length', NULL, 5, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('EmpCodePrefix', 'Masters', '', '', 'Emp Code Prefix', NULL, 6, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('EmpCodePrefixSett', 'Masters', '0', '0', 'Emp Code Prefix Sett', NULL, 7, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('EmpCodeRestrict', 'Masters', '0', '0', 'Emp Code Restrict', NULL, 8, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('EmpNameFormat', 'Masters', '', '', 'Emp Name Format', NULL, 9, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('EmployeeMakerChecker', 'Masters', '0', '0', 'Employee Maker Checker', NULL, 10, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('MinimumAge', 'Masters', '0', '0', 'Minimum Age', NULL, 11, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('ModifyExistingEmpNameFormat', 'Masters', '0', '0', 'Modify Existing Emp Name Format', NULL, 12, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('ReviewerReq', 'Masters', '0', '0', 'Reviewer Req', NULL, 13, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('SalaryMakerChecker', 'Masters', '1', '0', 'Salary Maker Checker', NULL, 14, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('ShowAdharPanWithMasking', 'Masters', '0', '0', 'Show Adhar Pan With Masking', NULL, 15, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('FirstLogChangePass', 'PasswordPolicy', '0', '0', 'First Log Change Pass', NULL, 1, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('PassExpiryDays', 'PasswordPolicy', '0', '0', 'Pass Expiry Days', NULL, 2, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('PasswordHistory', 'PasswordPolicy', '0', '0', 'Password History', NULL, 3, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('SetPassPolicies', 'PasswordPolicy', '0', '0', 'Set Pass Policies', NULL, 4, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('ActualMaster', 'Process', '1', '1', 'Actual Master', NULL, 1, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('AddLevToLWP', 'Process', '0', '0', 'Add Lev To LWP', NULL, 2, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('CalTDSArrears', 'Process', '0', '0', 'Cal TDSArrears', NULL, 3, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('CalculatePTaxWhileArrear', 'Process', '0', '0', 'Calculate PTax While Arrear', NULL, 4, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('ConsiderStructureForArrear', 'Process', '0', '0', 'Consider Latest Salary Structure While Calculating Arrear(s)', NULL, 5, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('ConsiderTotalDaysforMonth', 'Process', '1', '1', 'Consider Total Daysfor Month', NULL, 6, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('DedPriBasedOn', 'Process', '', '', 'Ded Pri Based On', NULL, 7, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('DedPriority', 'Process', '0', '0', 'Ded Priority', NULL, 8, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('DefaultDaysZeroForAttendance', 'Process', '0', '0', 'Consider Default (Day Present/Day Paid/Weekly Off/Paid Holiday) Days As 0 while populating salary days data', NULL, 9, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('DispArrears', 'Process', '0', '0', 'Disp Arrears', NULL, 10, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('DispSuplimen', 'Process', '0', '0', 'Disp Suplimen', NULL, 11, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('DntAllowDupBatchCode', 'Process', '0', '0', 'Do Not Allow Duplicate Batch Code', NULL, 12, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('DntModReim', 'Process', '0', '0', 'Do not allow to modify reimbursement amount while salary processing', NULL, 13, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('DoNotRestrictPF', 'Process', '1', '0', 'Do Not Restrict PF', NULL, 14, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('EmpWiseTotalDays', 'Process', '0', '0', 'Emp Wise Total Days', NULL, 15, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('FinalSett', 'Process', '0', '0', 'Final Sett', NULL, 16, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('InternationalPayHierarchy', 'Process', '0', '0', 'International Pay Hierarchy', NULL, 17, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('KeepMinPercentAmtOfNetSal', 'Process', '0', '0', 'Keep Min Percent Amt Of Net Sal', NULL, 18, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('LeaveAdjCLVarCode', 'Process', '', '', 'Leave Adj CLVar Code', NULL, 19, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('LeaveAdjCOVarCode', 'Process', '', '', 'Leave Adj COVar Code', NULL, 20, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('LeaveAdjL1VarCode', 'Process', '', '', 'Leave Adj L1 Var Code', NULL, 21, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('LeaveAdjL2VarCode', 'Process', '', '', 'Leave Adj L2 Var Code', NULL, 22, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('LeaveAdjL3VarCode', 'Process', '', '', 'Leave Adj L3 Var Code', NULL, 23, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('LeaveAdjL4VarCode', 'Process', '', '', 'Leave Adj L4 Var Code', NULL, 24, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('LeaveAdjL5VarCode', 'Process', '', '', 'Leave Adj L5 Var Code', NULL, 25, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('LeaveAdjOLVarCode', 'Process', '', '', 'Leave Adj OLVar Code', NULL, 26, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('LeaveAdjPLVarCode', 'Process', '', '', 'Leave Adj PLVar Code', NULL, 27, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('LeaveAdjSLVarCode', 'Process', '', '', 'Leave Adj SLVar Code', NULL, 28, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('LeaveAdjVariableCode', 'Process', '', '', 'Leave Adj Variable Code', NULL, 29, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('PaymentCol', 'Process', 'Net Paid,Net Salary,Non Salary', '', 'Payment Col', NULL, 30, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('ProcTotDays', 'Process', '0', '0', 'Proc Tot Days', NULL, 31, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('RemoveHistory', 'Process', '0', '0', 'Remove History', NULL, 32, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('RestrictPF', 'Process', '0', '0', 'Restrict PF', NULL, 33, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('RestrictPFBasedOn', 'Process', '0', '0', 'Restrict PF based on', NULL, 34, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('RestrictPFContribution', 'Process', '0', '0', 'Restrict PFContribution', NULL, 35, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('RestrictPFStatBasedOn', 'Process', '0', '0', 'Restriction for PF & Pension Components based on', NULL, 36, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('RoundBasic', 'Process', '0', '0', 'Round Basic', NULL, 37, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('RoundNetSal', 'Process', '0', '0', 'Round Net Sal', NULL, 38, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('RoundNetSalary', 'Process', '0', '0', 'Round Net Salary', NULL, 39, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('SetDefProcessDate', 'Process', '0', '0', 'Set Def Process Date', NULL, 40, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('ShwBalAmtPayment', 'Process', '0', '0', 'Shw Bal Amt Payment', NULL, 41, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('SubProcess', 'Process', '', '', 'Sub Process', NULL, 42, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('SuppDays_ABSLWP', 'Process', '0', '0', 'Supp Days ABSLWP', NULL, 43, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('TDSAmountBased', 'Process', '0', '0', 'TDSAmount Based', NULL, 44, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('TDSRateBased', 'Process', '0', '0', 'TDSRate Based', NULL, 45, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('UploadExpenseCol', 'Process', '', '', 'Upload Expense Col', NULL, 46, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('UseLeaveAdjVariable', 'Process', '0', '0', 'Use Leave Adj Variable', NULL, 47, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('WeeklyOffInDedLeave', 'Process', '0', '0', 'Weekly Off In Ded Leave', NULL, 48, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('ReimburseCalc', 'Reim', '0', '0', 'Reimburse Calc', NULL, 1, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('ProportinateBasedOn', 'Reports', '0', '0', 'Proportinate Based On', NULL, 1, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('ServerUrl', 'Reports', '', '', 'Server Url', NULL, 2, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('ServerUserName', 'Reports', '', '', 'Server User Name', NULL, 3, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('ServerUserPass', 'Reports', '', '', 'Server User Pass', NULL, 4, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('DoNotValidateQuarter', 'TDSChallan', '0', '0', 'Do Not Validate Quarter', NULL, 1, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('ActualExemptInDec', 'TaxProjection', '0', '0', 'Actual Exempt In Dec', NULL, 1, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('AverageMthdCalcTDS', 'TaxProjection', '0', '0', 'Average Mthd Calc TDS', NULL, 2, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('CalLoanIntOnMnthly', 'TaxProjection', '0', '0', 'Cal Loan Int On Mnthly', NULL, 3, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('CalLoanPerkIntBasedOnMonthly', 'TaxProjection', '0', '0', 'Calculate Loan Perk Interest On Monthly Basis', NULL, 4, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('CalNPSContri80CCD2', 'TaxProjection', '0', '0', 'Cal NPSContri80 CCD2', NULL, 5, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('ConsiderTDSRate', 'TaxProjection', '0', '0', 'Consider TDSRate', NULL, 6, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('NotIncludeEmpMnthNotProcess', 'TaxProjection', '0', '0', 'Not Include Emp Mnth Not Process', NULL, 7, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('projectionFactorMinusOneMonth', 'TaxProjection', '0', '0', 'Consider projection factor to reduce by 1 month', NULL, 8, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('ShowGrossUp', 'TaxProjection', '0', '0', 'Show Gross Up Fig.', NULL, 9, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('ShowHRACalNoteInTaxProjection', 'TaxProjection', '0', '0', 'Show HRACal Note In Tax Projection', NULL, 10, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('ShowLoanPerkCalNoteInTaxProjection', 'TaxProjection', '0', '0', 'Show Loan Perk Cal Note In Tax Projection', NULL, 11, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('ShowRefundCol', 'TaxProjection', '0', '0', 'Show Refund Col', NULL, 12, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('ShowSlabWiseCalNoteInTaxProjection', 'TaxProjection', '0', '0', 'Show Slab Wise Cal Note In Tax Projection', NULL, 13, 1, 1);
-- Users and Application settings: the employee default settings of the Masters page, as the data upgrade inserts them.
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('DefaultPasswordWeb', 'EmpDefaultSetting', '0', '0', 'Update web password as date of birth', 'Update web password as date of birth', 0, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('DefaultWebRole', 'EmpDefaultSetting', '0', '0', 'Update web user role as employee', 'Update web user role as employee', 0, 1, 1);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('DefaultShift', 'EmpDefaultSetting', NULL, NULL, 'Assign default shift', 'Assign default shift', 0, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('DefaultAltShiftDay', 'EmpDefaultSetting', NULL, NULL, 'Assign default alternate shift day', 'Assign default alternate shift day', 0, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('DefaultAltShift', 'EmpDefaultSetting', NULL, NULL, 'Assign default alternate shift', 'Assign default alternate shift', 0, 1, 0);
INSERT INTO AppSetUp (SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) VALUES ('AssignDefaultShift', 'EmpDefaultSetting', '0', '0', 'Assign default shift to employee', 'Assign default shift to employee', 0, 1, 1);

INSERT INTO empgrade (GradeId, grade, WklyOff) VALUES (1, 'Staff', 'Y');
INSERT INTO StateMast (State_ID, State_name) VALUES (1, 'Maharashtra');
INSERT INTO empbranch (branchid, branch, esic_flag, State_ID) VALUES (1, 'Head Office', 0, 1);
INSERT INTO empdept (DeptId, dept) VALUES (1, 'Administration');
INSERT INTO DesigMaster (DesigId, DesigName) VALUES (1, 'Manager');

INSERT INTO col_mast (GradeId, gr_code, col_code, col_name, col_amt, f_slab, f_slab_Arrears, slip, loan_part, taxable, tax_percent, round_to, p_day, w_day, perk, ex_limit, sal_reg, AccountCode, LoanInt, ActualBasis, frmla, ItIntRate, HugLoan, TlyColName, OppAccountCode, Alias, FBTFlag, LIBFlag, Remark, PrintOrder, AllowDecimal, IsExclCTC, IsMatrix, Matrix_Combination, IsAtpaytime, SaveEmppayHis, ColNarr, MonthlyMax, MonthlyMin, MonthlySelAmt, IsFlexi, DontOverride, ForMacro, dedPriOrder) VALUES (1, 'Staff', 'a1', 'HRA', 0, 'F', 'F', 1, 0, 1, 0, 0, 1, 0, 0, 0, '', '', 0, 'N', '', 0, '', '', '', '', 0, 0, '', 1, 0, 0, 0, '', 0, 1, '', 0, 0, '', 0, 0, 0, 1000);
INSERT INTO col_mast (GradeId, gr_code, col_code, col_name, col_amt, f_slab, f_slab_Arrears, slip, loan_part, taxable, tax_percent, round_to, p_day, w_day, perk, ex_limit, sal_reg, AccountCode, LoanInt, ActualBasis, frmla, ItIntRate, HugLoan, TlyColName, OppAccountCode, Alias, FBTFlag, LIBFlag, Remark, PrintOrder, AllowDecimal, IsExclCTC, IsMatrix, Matrix_Combination, IsAtpaytime, SaveEmppayHis, ColNarr, MonthlyMax, MonthlyMin, MonthlySelAmt, IsFlexi, DontOverride, ForMacro, dedPriOrder) VALUES (1, 'Staff', 'a2', 'Special Allowance', 0, 'F', 'F', 1, 0, 1, 0, 0, 1, 0, 0, 0, '', '', 0, 'N', '', 0, '', '', '', '', 0, 0, '', 2, 0, 0, 0, '', 0, 1, '', 0, 0, '', 0, 0, 0, 1000);
INSERT INTO col_mast (GradeId, gr_code, col_code, col_name, col_amt, f_slab, f_slab_Arrears, slip, loan_part, taxable, tax_percent, round_to, p_day, w_day, perk, ex_limit, sal_reg, AccountCode, LoanInt, ActualBasis, frmla, ItIntRate, HugLoan, TlyColName, OppAccountCode, Alias, FBTFlag, LIBFlag, Remark, PrintOrder, AllowDecimal, IsExclCTC, IsMatrix, Matrix_Combination, IsAtpaytime, SaveEmppayHis, ColNarr, MonthlyMax, MonthlyMin, MonthlySelAmt, IsFlexi, DontOverride, ForMacro, dedPriOrder) VALUES (1, 'Staff', 'd1', 'Provident Fund', 0, 'F', 'F', 1, 34, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 'N', '', 0, '', '', '', '', 0, 0, '', 3, 0, 0, 0, '', 0, 1, '', 0, 0, '', 0, 0, 0, 1000);
INSERT INTO col_mast (GradeId, gr_code, col_code, col_name, col_amt, f_slab, f_slab_Arrears, slip, loan_part, taxable, tax_percent, round_to, p_day, w_day, perk, ex_limit, sal_reg, AccountCode, LoanInt, ActualBasis, frmla, ItIntRate, HugLoan, TlyColName, OppAccountCode, Alias, FBTFlag, LIBFlag, Remark, PrintOrder, AllowDecimal, IsExclCTC, IsMatrix, Matrix_Combination, IsAtpaytime, SaveEmppayHis, ColNarr, MonthlyMax, MonthlyMin, MonthlySelAmt, IsFlexi, DontOverride, ForMacro, dedPriOrder) VALUES (1, 'Staff', 'd2', 'Professional Tax', 0, 'F', 'F', 1, 34, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 'N', '', 0, '', '', '', '', 0, 0, '', 4, 0, 0, 0, '', 0, 1, '', 0, 0, '', 0, 0, 0, 1000);
INSERT INTO col_mast (GradeId, gr_code, col_code, col_name, col_amt, f_slab, f_slab_Arrears, slip, loan_part, taxable, tax_percent, round_to, p_day, w_day, perk, ex_limit, sal_reg, AccountCode, LoanInt, ActualBasis, frmla, ItIntRate, HugLoan, TlyColName, OppAccountCode, Alias, FBTFlag, LIBFlag, Remark, PrintOrder, AllowDecimal, IsExclCTC, IsMatrix, Matrix_Combination, IsAtpaytime, SaveEmppayHis, ColNarr, MonthlyMax, MonthlyMin, MonthlySelAmt, IsFlexi, DontOverride, ForMacro, dedPriOrder) VALUES (1, 'Staff', 'd3', 'TDS', 0, 'F', 'F', 1, 34, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 'N', '', 0, '', '', '', '', 0, 0, '', 5, 0, 0, 0, '', 0, 1, '', 0, 0, '', 0, 0, 0, 1000);

INSERT INTO empinfo (emp_code, emp_t_code, emp_name, Compid, gradeid, gr_code, branchId, br_code, deptId, dept, DesigId, desig, DO_BIRTH, do_join, sex, EmpStatus, Checker, Freeze, mode, ticket_no, esic_flag, pf_flag, lab_flag, pf_noncont, webflag, DivisionId, UnitId, CategoryId, GroupId) VALUES (1, 'E0001', 'First Employee', 1, 1, 'Staff', 1, 'Head Office', 1, 'Administration', 1, 'Manager', '1990-01-15', '2024-04-01', 'M', 'E', 'Y', 'N', 'Bank', 1, 0, 0, 0, 0, 0, 0, 0, 0, 0);
INSERT INTO EmpUserLogin (emp_code) VALUES (1);
INSERT INTO EmpPay (emp_code, SlipSrNo, SlipType, month_daily, GradeId, gr_code, BranchId, br_code, DeptId, dept, desigid, ticket_no, Mode_Pay, Freeze, basic, new_basic, a1, a2, d1, d2, net_sal, NetPaid, WebFlag, RedProc, P_Count) VALUES (1, 1, 'M', 'M', 1, 'Staff', 1, 'Head Office', 1, 'Administration', 1, 1, 'Bank', 'N', 30000, 30000, 12000, 8000, 1800, 200, 48000, 48000, 0, 0, 0);

INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (901, 'grade', 'Grade', 'Grade', 'empgrade', 1, 0);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (902, 'branch', 'Branch', 'Branch', 'empbranch', 1, 0);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (903, 'dept', 'Department', 'Department', 'empdept', 1, 0);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (904, 'designame', 'Designation', 'Designation', 'desigmaster', 1, 0);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (905, 'divisionName', 'Division', 'Division', 'divisionmaster', 1, 0);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (906, 'unitname', 'Unit', 'Unit', 'empunit', 1, 0);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (907, 'categoryname', 'Category', 'Category', 'empcategory', 1, 0);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (908, 'groupname', 'Group', 'Group', 'empgroup', 1, 0);
INSERT INTO UA_UserPageMaster (PageId, PageCode, Pagename) VALUES (901, 'user_info', 'Company');
INSERT INTO UA_UserPageMaster (PageId, PageCode, Pagename) VALUES (902, 'UA_UserMaster', 'Users');
INSERT INTO UA_UserPageMaster (PageId, PageCode, Pagename) VALUES (903, 'Merge Master', 'Merge Masters');
INSERT INTO UA_UserPageMaster (PageId, PageCode, Pagename) VALUES (904, 'pfnominee', 'Nominee Report');
INSERT INTO UA_UserPageMaster (PageId, PageCode, Pagename) VALUES (905, 'emp_ctc', 'Employee CTC');
INSERT INTO UA_UserPageMaster (PageId, PageCode, Pagename) VALUES (906, 'leave_report', 'Leave Report');
INSERT INTO UA_UserPageMaster (PageId, PageCode, Pagename) VALUES (907, 'leave_utility', 'Leave Utility');
INSERT INTO ConstMast (TabName, FieldName, ItemVal, ItemText) VALUES ('EMPINFO', 'SEX', 'M', 'Male');
INSERT INTO ConstMast (TabName, FieldName, ItemVal, ItemText) VALUES ('EMPINFO', 'SEX', 'F', 'Female');
INSERT INTO ConstMast (TabName, FieldName, ItemVal, ItemText) VALUES ('EMPINFO', 'MODE', 'B', 'Bank');
INSERT INTO ConstMast (TabName, FieldName, ItemVal, ItemText) VALUES ('EMPINFO', 'MODE', 'C', 'Cash');
INSERT INTO ConstMast (TabName, FieldName, ItemVal, ItemText) VALUES ('EMPINFO', 'MARITAL_STATUS', 'S', 'Single');
INSERT INTO ConstMast (TabName, FieldName, ItemVal, ItemText) VALUES ('EMPINFO', 'MARITAL_STATUS', 'M', 'Married');
INSERT INTO leave_info (gradeid, gr_code, cal, y_sk_leave, y_priv_leave, y_cas_leave, y_compen_leave, y_oth_leave, y_l1_leave, y_l2_leave, y_l3_leave, y_l4_leave, y_l5_leave) VALUES (1, 'Staff', 0, 7, 15, 7, 0, 0, 0, 0, 0, 0, 0);
INSERT INTO NomineeInfo (emp_code, NomineeType, NomineeName, NomineeRel, NomineeBirthDate, NomineePer, NomineeAddress) VALUES (1, 'PF', 'Asha Devi', 'Mother', '1965-03-10', '100', 'Pune');

-- Payslip, final settlement, JV, salary payment and Form 12BAA screens: the employee's salary of
-- December 2026 as the salary process leaves it (batch 1; EmpPayHis; atten, which the views DAYSSAL, ALLOWSAL, DEDSAL show), and the
-- attendance row (atten) that marks the month processed, and the macros the shipped templates (Templates/PaySlip, FinalSettlement, Form12BAA) name.
INSERT INTO BatchMast (batchId, BatchCode, BatchFor, Batchsrno, mnth_year, Remark, Date_of_process, FromDate, ToDate, TotalEmps, SettledEmp, Userid, Emp_codes, GradeIds) VALUES (1, 'P_Dec_2026_1', 0, 1, 202612, 'December 2026', '2026-12-31', '2026-12-01', '2026-12-31', 1, 0, 1, '1', '1');
INSERT INTO EmpPayHis (emp_code, mnth_year, mnth, year, PaidIn, BatchId, SlipSrNo, SlipType, month_daily, GradeId, gr_code, BranchId, br_code, DeptId, dept, desigid, ticket_no, Mode_Pay, Freeze, basic, new_basic, a1, a2, d1, d2, net_sal, NetPaid, tot_day, day_present, day_paid, processed, SupType, SupSubType, WebFlag, RedProc, P_Count) VALUES (1, 202612, 12, 2026, 202612, 1, 1, 'M', 'M', 1, 'Staff', 1, 'Head Office', 1, 'Administration', 1, 1, 'Bank', 'N', 30000, 30000, 12000, 8000, 1800, 200, 48000, 48000, 31, 31, 31, 'Y', 'P', 'P', 0, 0, 0);
INSERT INTO atten (emp_code, mnth_year, mnth, year, PaidIn, BatchId, gradeid, gr_code, BranchId, DeptId, desigid, ticket_no, Mode_Pay, month_daily, Freeze, basic, new_basic, a1, a2, d1, d2, net_sal, NetPaid, tot_day, day_present, day_paid, processed, SupType, SupSubType, WebFlag, RedProc, P_Count) VALUES (1, 202612, 12, 2026, 202612, 1, 1, 'Staff', 1, 1, 1, 1, 'Bank', 'M', 'N', 30000, 30000, 12000, 8000, 1800, 200, 48000, 48000, 31, 31, 31, 'Y', 'P', 'P', 0, 0, 0);
INSERT INTO MacroMaster (ModuleName, MacroName, TabName, FieldName, FieldCaption, ColType, Srno, IsPrintable) VALUES ('PaySlip', '@@emp_code', 'EMPINFO', 'emp_code', 'emp_code', 'MASTER', 0, 0);
INSERT INTO MacroMaster (ModuleName, MacroName, TabName, FieldName, FieldCaption, ColType, Srno, IsPrintable) VALUES ('PaySlip', '@@EmpCode', 'EMPINFO', 'emp_t_code', 'Employee Code', 'MASTER', 1, 1);
INSERT INTO MacroMaster (ModuleName, MacroName, TabName, FieldName, FieldCaption, ColType, Srno, IsPrintable) VALUES ('PaySlip', '@@EmpName', 'EMPINFO', 'emp_name', 'Employee Name', 'MASTER', 2, 1);
INSERT INTO MacroMaster (ModuleName, MacroName, TabName, FieldName, FieldCaption, ColType, Srno, IsPrintable) VALUES ('PaySlip', '@@ForMonth', 'DAYSSAL', 'PaidIn', 'For Month', 'MASTER', 3, 1);
INSERT INTO MacroMaster (ModuleName, MacroName, TabName, FieldName, FieldCaption, ColType, Srno, IsPrintable) VALUES ('PaySlip', '@@Grade', 'EMPGRADE', 'grade', 'Grade', 'MASTER', 4, 1);
INSERT INTO MacroMaster (ModuleName, MacroName, TabName, FieldName, FieldCaption, ColType, Srno, IsPrintable) VALUES ('PaySlip', '@@AllowTab', NULL, NULL, 'Earnings', NULL, 5, 1);
INSERT INTO MacroMaster (ModuleName, MacroName, TabName, FieldName, FieldCaption, ColType, Srno, IsPrintable) VALUES ('PaySlip', '@@DedTab', NULL, NULL, 'Deductions', NULL, 6, 1);
INSERT INTO MacroMaster (ModuleName, MacroName, TabName, FieldName, FieldCaption, ColType, Srno, IsPrintable) VALUES ('Form12BAA', '@@emp_t_code', 'empinfo', 'emp_t_code', 'Employee Code', 'MASTER', 1, 1);
INSERT INTO MacroMaster (ModuleName, MacroName, TabName, FieldName, FieldCaption, ColType, Srno, IsPrintable) VALUES ('Form12BAA', '@@EmpName', 'empinfo', 'emp_name', 'Employee Name', 'MASTER', 2, 1);
INSERT INTO MacroMaster (ModuleName, MacroName, TabName, FieldName, FieldCaption, ColType, Srno, IsPrintable) VALUES ('Form12BAA', '@@Form12BAAData', NULL, NULL, 'Form 12BA table', NULL, 3, 1);
INSERT INTO MacroMaster (ModuleName, MacroName, TabName, FieldName, FieldCaption, ColType, Srno, IsPrintable) VALUES ('Form12BAA', '@@fn_year', NULL, NULL, 'Financial Year', NULL, 4, 1);
INSERT INTO MacroMaster (ModuleName, MacroName, TabName, FieldName, FieldCaption, ColType, Srno, IsPrintable) VALUES ('Form12BAA', '@@place', NULL, NULL, 'Place', NULL, 5, 1);
INSERT INTO MacroMaster (ModuleName, MacroName, TabName, FieldName, FieldCaption, ColType, Srno, IsPrintable) VALUES ('Form12BAA', '@@date', NULL, NULL, 'Date', NULL, 6, 1);
INSERT INTO MacroMaster (ModuleName, MacroName, TabName, FieldName, FieldCaption, ColType, Srno, IsPrintable) VALUES ('Form12BAA', '@@SignImage', NULL, NULL, 'Signature', NULL, 7, 1);
INSERT INTO ConstMast (TabName, FieldName, ItemText, ItemVal) VALUES ('EMPPAY', 'SAL_TYPE', 'Net Paid', '1');
INSERT INTO ConstMast (TabName, FieldName, ItemText, ItemVal) VALUES ('EMPPAY', 'SAL_TYPE', 'Net Salary', '2');
INSERT INTO ConstMast (TabName, FieldName, ItemText, ItemVal) VALUES ('EMPPAY', 'SAL_TYPE', 'Non Salary', '3');
INSERT INTO ConstMast (TabName, FieldName, ItemText, ItemVal) VALUES ('GratuitySlab_UAE', 'ContractType', 'Limited', '1');
INSERT INTO ConstMast (TabName, FieldName, ItemText, ItemVal) VALUES ('GratuitySlab_UAE', 'ContractType', 'Unlimited', '2');
INSERT INTO ConstMast (TabName, FieldName, ItemText, ItemVal) VALUES ('GratuitySlab_UAE', 'ExitType', 'Resignation', '1');
INSERT INTO ConstMast (TabName, FieldName, ItemText, ItemVal) VALUES ('GratuitySlab_UAE', 'ExitType', 'Termination', '2');
-- The gratuity slab list reads the same contract and exit types under EmpInfo_Int, and the two countries the slab screen offers.
INSERT INTO ConstMast (TabName, FieldName, ItemText, ItemVal) VALUES ('EmpInfo_Int', 'ContractType_UAE', 'Limited', '1');
INSERT INTO ConstMast (TabName, FieldName, ItemText, ItemVal) VALUES ('EmpInfo_Int', 'ContractType_UAE', 'Unlimited', '2');
INSERT INTO ConstMast (TabName, FieldName, ItemText, ItemVal) VALUES ('EmpInfo_Int', 'ExitType_UAE', 'Resignation', '1');
INSERT INTO ConstMast (TabName, FieldName, ItemText, ItemVal) VALUES ('EmpInfo_Int', 'ExitType_UAE', 'Termination', '2');
INSERT INTO EntityConstant (TabName, FieldName, ItemText, ItemVal) VALUES ('BankDetail', 'AccBaseType', 'Salary Account', '0');
INSERT INTO CountryMaster (CountryId, CountryName) VALUES (1, 'India');
INSERT INTO CountryMaster (CountryId, CountryName) VALUES (2, 'UAE');
INSERT INTO BankDetail (EMP_CODE, ACCBASETYPE, BankId, BenefiName, TransType, CardNo, IFSCCode, BranchName) VALUES (1, 0, 0, 'First Employee', 'NEFT', '123456789012', 'ABCD0000001', 'Main Branch');
-- The gratuity slab list and the final settlement projection, pages that no filter attribute names, linked from the menu page.
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (210, 'Gratuity Slabs', 'PaySalary', 'GratuitySlab_UAE', 'List', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (211, 'Final Settlement Projection', 'PaySalary', 'FinalSettlement', 'Projection', '', 'Y');
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 210, 1, 1, 1, 1, 1);
INSERT INTO UA_GroupMenuRights (GroupId, MenuId, AllowAdd, AllowEdit, AllowDel, AllowView, AllowPrint) VALUES (1, 211, 1, 1, 1, 1, 1);
-- Supplementary run: the tax slabs (old regime, the employee's regime) and a tax limit of FY 2026-27 (f_year 2026), which the run requires.
INSERT INTO TaxSlab (srno, f_year, t_year, IncomeFrom, IncomeTo, Rate, Surcharge, Cess, HCess) VALUES (1, 2026, 2027, 0, 250000, 0, 0, 4, 0);
INSERT INTO TaxSlab (srno, f_year, t_year, IncomeFrom, IncomeTo, Rate, Surcharge, Cess, HCess) VALUES (2, 2026, 2027, 250001, 500000, 5, 0, 4, 0);
INSERT INTO TaxSlab (srno, f_year, t_year, IncomeFrom, IncomeTo, Rate, Surcharge, Cess, HCess) VALUES (3, 2026, 2027, 500001, 1000000, 20, 0, 4, 0);
INSERT INTO TaxSlab (srno, f_year, t_year, IncomeFrom, IncomeTo, Rate, Surcharge, Cess, HCess) VALUES (4, 2026, 2027, 1000001, 999999999, 30, 0, 4, 0);
INSERT INTO TaxSectionMaster (SectionId, SectionHead, SectionDetails, SectionDesc, ExeptionLimit_2026, IsActive_2026) VALUES (1, '80C', '80C', 'Deduction under section 80C', 150000, 1);

-- Users and Application settings: a shift for the default shift of the Masters page.
INSERT INTO ShiftMaster (ShiftId, ShiftCode) VALUES (1, 'GEN');
-- Employee Master: two employees entered by a maker, not yet approved, go through the maker -> reviewer -> checker flow.
INSERT INTO empinfo (emp_code, emp_t_code, emp_name, Compid, gradeid, gr_code, branchId, br_code, deptId, dept, DesigId, desig, DO_BIRTH, do_join, sex, EmpStatus, Checker, MakerCheckerType, Freeze, mode, ticket_no, esic_flag, pf_flag, lab_flag, pf_noncont, webflag) VALUES (21, 'E0021', 'Maker Employee One', 1, 1, 'Staff', 1, 'Head Office', 1, 'Administration', 1, 'Manager', '1992-03-10', '2026-04-01', 'F', 'E', 'N', '', 'N', 'Bank', 21, 0, 0, 0, 0, 0);
INSERT INTO empinfo (emp_code, emp_t_code, emp_name, Compid, gradeid, gr_code, branchId, br_code, deptId, dept, DesigId, desig, DO_BIRTH, do_join, sex, EmpStatus, Checker, MakerCheckerType, Freeze, mode, ticket_no, esic_flag, pf_flag, lab_flag, pf_noncont, webflag) VALUES (22, 'E0022', 'Maker Employee Two', 1, 1, 'Staff', 1, 'Head Office', 1, 'Administration', 1, 'Manager', '1994-07-22', '2026-04-01', 'M', 'E', 'N', '', 'N', 'Bank', 22, 0, 0, 0, 0, 0);
-- Employee Master: two selected candidates waiting to be transferred to the employee master.
INSERT INTO CandidateMaster (CandidateID, CanDob, CanName, gender) VALUES (1, '1996-02-11', 'Candidate One', 'F');
INSERT INTO CandidateMaster (CandidateID, CanDob, CanName, gender) VALUES (2, '1997-09-30', 'Candidate Two', 'M');
INSERT INTO CanEmpInfo (CandidateID, Emp_t_code, do_join, gr_code, br_code, dept, desigId, Compid, esic_flag, pf_flag, lab_flag) VALUES (1, 'C0001', '2026-11-01', 'Staff', 'Head Office', 'Administration', 1, 1, 0, 0, 0);
INSERT INTO CanEmpInfo (CandidateID, Emp_t_code, do_join, gr_code, br_code, dept, desigId, Compid, esic_flag, pf_flag, lab_flag) VALUES (2, 'C0002', '2026-11-15', 'Staff', 'Head Office', 'Administration', 1, 1, 0, 0, 0);
-- Tax projection and Form 12BAA: the salary columns the tax code takes for TDS and HRA (ColumnSetup), and
-- E0001's projection of FY 2026-27 (April 2026 - March 2027, December processed) and its form16 row, as the
-- (licence-gated) generation stores them: year1/year2 as month-years, the lists and computation as JSON.
INSERT INTO ColumnSetup (SetupGroup, SetupName, col_code, AllowDeduct, flg) VALUES ('UserDefinedSetup', 'TDS', 'd3', 'D', NULL);
INSERT INTO ColumnSetup (SetupGroup, SetupName, col_code, AllowDeduct, flg) VALUES ('UserDefinedSetup', 'H.R.A', 'a1', 'A', NULL);
UPDATE empinfo SET IsProfessional = 'N' WHERE emp_code = 1;
INSERT INTO TaxProjection (emp_code, year1, year2, AllowList, ExemptionList, objPreviousJobSalary, GrossSalary, PreviousTotalAllow, ActualTotalAllow, ProjectedTotalAllow, ExemptionTotalAllow, HRAExemption, Exemption, PTActual, PTProjected, PTTotal, StandardDeduction, PFActual, PFProjected, PFTotal, Investment, sec80C, TaxableSalary, TaxableIncome, Deduction6A, Rebate, TDSDeducted, TDSOnOtherIncome, TDSByEmployer, ReliefSec89, TotalPerks, TotalTaxPayableAmt, BalanceTaxAmt, MonthlyBalanceTax, SalaryMonth, PType, GradeId, TDSRate, LastPaid, MadeOrDec, LastMonthTDS, TransId, objIncomeTaxComp, objTaxInfo, LatestMonthYear, TdsAsPerSalaryStructure, TaxOnIncome_Old, GrossUp, sec80D_self, sec80D_parent, TaxCollectedAtSourceTCS) VALUES (1, 202604, 202703, '[{"ActualAmount":270000.0,"col_code":"basic","col_name":"Basic","PrevAmount":0.0,"ProjAmount":90000.0,"TotalAmount":360000.0},{"ActualAmount":108000.0,"col_code":"a1","col_name":"HRA","PrevAmount":0.0,"ProjAmount":36000.0,"TotalAmount":144000.0},{"ActualAmount":72000.0,"col_code":"a2","col_name":"Special Allowance","PrevAmount":0.0,"ProjAmount":24000.0,"TotalAmount":96000.0}]', NULL, NULL, 600000, 0, 450000, 150000, 0, 0, 0, 1800, 600, 2400, 50000, 16200, 5400, 21600, 21600, 21600, 547600, 526000, 21600, 0, 0, 0, 0, 0, 0, 18408, 18408, 6136, 3, 'O', 1, 20, 50000, 'M', 0, NULL, '{"CessAmt":708.0,"CessRate":4.0,"HCessAmt":0.0,"HCessRate":0.0,"LastIncomeSlab":500000.0,"LastTaxCharged":12500.0,"LastTaxRate":20.0,"RebateAmt":0.0,"SlabwiseCalCNote":"","SurchargeAmt":0.0,"SurchargeRate":0.0,"TaxAmt":17700.0,"TotalCessAmt":708.0,"TotalTaxPayableAmt":18408.0,"BalTaxLiability":18408.0,"TDSMonthly":{"Dec":0.0}}', '{"AddSeriousDisability":false,"DaysPresentInFirstMonth":30,"DaysPresentInLastMonth":31,"FinEndDate":"2027-03-31T00:00:00","FinStartDate":"2026-04-01T00:00:00","FinYear":"2627","IsHandicaped":false,"IsLeaving":false,"IsNewJoinee":false,"IsNRI":false,"IsSeniorCitizen":false,"IsSuperSeniorCitizen":false,"IsWoman":false,"LastProcessedDate":"2026-12-01T00:00:00","MonthOfJoin":0,"MonthOfLeft":0,"ParentNotSrCitizen_ExtraDed":false,"ParentSrCitizen_ExtraDed":false,"ParentSuperSrCitizen_ExtraDed":false,"ProcessedMonths":9,"SalaryMonth":3,"TotDaysinFirstMonth":30,"TotDaysinLastMonth":31}', 202612, 0, 17700, 0, 0, 0, 0);
INSERT INTO form16 (sr_no, emp_code, ForYear, FromDate, ToDate, GrossEarning, Perks, ProfitInLieu, gross_sal, sec10, bal1, std_ded, Ea, Pt, bal2, bal3, IncomeReported, bal4, DedVI_Aname1, DedVI_AGramt1, DedVI_AQuamt1, DedVI_Addamt1, bal5, TotalIncome, Tax, SurCharge, Cess, sec89, tax_payable, tds, tax_pay_refund, TdsPaidByEmpr, place, dt, SignId, IsNew, PrevSal, PrevTds, TaxCollectedAtSourceTCS) VALUES (1, 1, 2026, '2026-04-01', '2027-03-31', 600000, 0, 0, 600000, 0, 600000, 50000, 0, 2400, 52400, 547600, 0, 547600, '80C', 21600, 21600, 21600, 21600, 526000, 17700, 0, 708, 0, 18408, 0, 18408, 0, 'Pune', '2027-03-31', 0, 1, 0, 0, 0);
-- Employee CTC: the captions of the employee and company fields that the CTC statement prints (its employee
-- details, company name and address, and the logo macro logo1).
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (961, 'emp_name', 'Employee Name', 'Employee Name', 'empinfo', 1, 0);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (962, 'do_join', 'Date of Joining', 'Date of Joining', 'empinfo', 1, 0);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (963, 'com_name', 'Company', 'Company', 'user_info', 1, 0);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (964, 'add1', 'Address', 'Address', 'user_info', 1, 0);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (965, 'Logo1', 'Logo', 'Logo', 'user_info', 1, 0);
-- Salary structure, salary payment, supplementary:
-- the employee code's caption (the imports' first
-- column), two more employees with their structures, and the bank that the employees' bank details name (payment report).
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (1701, 'emp_t_code', 'Code', 'Code', 'empinfo', 1, 0);
INSERT INTO empinfo (emp_code, emp_t_code, emp_name, Compid, gradeid, gr_code, branchId, br_code, deptId, dept, DesigId, desig, DO_BIRTH, do_join, sex, EmpStatus, Checker, Freeze, mode, ticket_no, esic_flag, pf_flag, lab_flag, pf_noncont, webflag, DivisionId, UnitId, CategoryId, GroupId) VALUES (41, 'E0041', 'Second Employee', 1, 1, 'Staff', 1, 'Head Office', 1, 'Administration', 1, 'Manager', '1991-05-20', '2025-04-01', 'F', 'E', 'Y', 'N', 'Bank', 41, 0, 0, 0, 0, 0, 0, 0, 0, 0);
INSERT INTO empinfo (emp_code, emp_t_code, emp_name, Compid, gradeid, gr_code, branchId, br_code, deptId, dept, DesigId, desig, DO_BIRTH, do_join, sex, EmpStatus, Checker, Freeze, mode, ticket_no, esic_flag, pf_flag, lab_flag, pf_noncont, webflag, DivisionId, UnitId, CategoryId, GroupId) VALUES (42, 'E0042', 'Third Employee', 1, 1, 'Staff', 1, 'Head Office', 1, 'Administration', 1, 'Manager', '1993-08-11', '2025-06-01', 'M', 'E', 'Y', 'N', 'Bank', 42, 0, 0, 0, 0, 0, 0, 0, 0, 0);
INSERT INTO EmpUserLogin (emp_code) VALUES (41);
INSERT INTO EmpUserLogin (emp_code) VALUES (42);
INSERT INTO EmpPay (emp_code, SlipSrNo, SlipType, month_daily, GradeId, gr_code, BranchId, br_code, DeptId, dept, desigid, ticket_no, Mode_Pay, Freeze, basic, new_basic, a1, a2, d1, d2, net_sal, NetPaid, WebFlag, RedProc, P_Count) VALUES (41, 1, 'M', 'M', 1, 'Staff', 1, 'Head Office', 1, 'Administration', 1, 41, 'Bank', 'N', 25000, 25000, 10000, 5000, 1500, 200, 38300, 38300, 0, 0, 0);
INSERT INTO EmpPay (emp_code, SlipSrNo, SlipType, month_daily, GradeId, gr_code, BranchId, br_code, DeptId, dept, desigid, ticket_no, Mode_Pay, Freeze, basic, new_basic, a1, a2, d1, d2, net_sal, NetPaid, WebFlag, RedProc, P_Count) VALUES (42, 1, 'M', 'M', 1, 'Staff', 1, 'Head Office', 1, 'Administration', 1, 42, 'Bank', 'N', 20000, 20000, 8000, 4000, 1200, 200, 30600, 30600, 0, 0, 0);
INSERT INTO BankMaster (Bankid, BankName, IFSCCode) VALUES (1, 'State Bank', 'ABCD0000001');
UPDATE BankDetail SET BankId = 1 WHERE EMP_CODE = 1;
INSERT INTO BankDetail (EMP_CODE, ACCBASETYPE, BankId, BenefiName, TransType, CardNo, IFSCCode, BranchName) VALUES (41, 0, 1, 'Second Employee', 'NEFT', '223456789012', 'ABCD0000001', 'Main Branch');
INSERT INTO BankDetail (EMP_CODE, ACCBASETYPE, BankId, BenefiName, TransType, CardNo, IFSCCode, BranchName) VALUES (42, 0, 1, 'Third Employee', 'NEFT', '323456789012', 'ABCD0000001', 'Main Branch');
-- Payslips, JV, final settlement, file generator: the page headers of these screens; the captions of the employee, salary head
-- and bank fields that JV names its columns by; the payslip note fields (atten1, its employee code
-- through emp_code's reference) that the note import reads; the file generator's page, whose fields
-- (number or text by field type) its extra filter condition offers; and an employee who left in
-- November 2026 with that month's salary processed (batch 1801), for the final settlement list.
INSERT INTO UA_FieldTypeMaster (FieldTypeId, FieldTypeName, UserDisplayName) VALUES (1801, 'System.String', 'Text');
INSERT INTO UA_FieldTypeMaster (FieldTypeId, FieldTypeName, UserDisplayName) VALUES (1802, 'System.Int32', 'Number');
INSERT INTO UA_UserPageMaster (PageId, PageCode, Pagename) VALUES (1801, 'FileGenerator', 'File Generator');
INSERT INTO UA_UserPageMaster (PageId, PageCode, Pagename) VALUES (1802, 'month_payslip', 'Monthly Payslip');
INSERT INTO UA_UserPageMaster (PageId, PageCode, Pagename) VALUES (1803, 'delete_payslip', 'Delete Payslip');
INSERT INTO UA_UserPageMaster (PageId, PageCode, Pagename) VALUES (1804, 'JV', 'JV');
INSERT INTO UA_UserPageMaster (PageId, PageCode, Pagename) VALUES (1805, 'FNFStatement', 'Final Settlement Statement');
INSERT INTO UA_UserPageMaster (PageId, PageCode, Pagename) VALUES (1806, 'FinalSettProjection', 'Final Settlement Projection');
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory, GridDisp, GridOrder, FieldTypeId, PageId) VALUES (1801, 'emp_t_code', 'Employee Code', 'Employee Code', 'empinfo', 1, 1, 1, 1, 1801, 1801);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory, GridDisp, GridOrder, FieldTypeId, PageId) VALUES (1802, 'emp_name', 'Employee Name', 'Employee Name', 'empinfo', 1, 1, 0, 0, 1801, 1801);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory, GridDisp, GridOrder, FieldTypeId, PageId) VALUES (1803, 'ticket_no', 'Ticket No', 'Ticket No', 'empinfo', 1, 0, 0, 0, 1802, 1801);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory, GridDisp, GridOrder, FieldTypeId, PageId) VALUES (1804, 'GradeId', 'Grade', 'Grade', 'empinfo', 1, 0, 0, 0, 1802, 1801);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory, GridDisp, GridOrder, FieldTypeId, PageId) VALUES (1805, 'BranchId', 'Branch', 'Branch', 'empinfo', 1, 0, 0, 0, 1802, 1801);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory, GridDisp, GridOrder, FieldTypeId, PageId) VALUES (1806, 'DeptId', 'Department', 'Department', 'empinfo', 1, 0, 0, 0, 1802, 1801);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory, GridDisp, GridOrder, FieldTypeId, PageId) VALUES (1807, 'DivisionId', 'Division', 'Division', 'empinfo', 1, 0, 0, 0, 1802, 1801);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory, GridDisp, GridOrder, FieldTypeId, PageId) VALUES (1808, 'CategoryID', 'Category', 'Category', 'empinfo', 1, 0, 0, 0, 1802, 1801);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory, GridDisp, GridOrder, FieldTypeId, PageId) VALUES (1809, 'GroupId', 'Group', 'Group', 'empinfo', 1, 0, 0, 0, 1802, 1801);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory, GridDisp, GridOrder, FieldTypeId, PageId) VALUES (1810, 'UnitID', 'Unit', 'Unit', 'empinfo', 1, 0, 0, 0, 1802, 1801);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory, GridDisp, GridOrder, FieldTypeId, PageId) VALUES (1811, 'DesigId', 'Designation', 'Designation', 'empinfo', 1, 0, 0, 0, 1802, 1801);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory, GridDisp, GridOrder, FieldTypeId, PageId) VALUES (1812, 'bank_acno', 'Bank Account No', 'Bank Account No', 'empinfo', 1, 0, 0, 0, 1801, 1801);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (1813, 'AltBankAccNo', 'Alternate Account No', 'Alternate Account No', 'empinfo', 1, 0);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (1814, 'AltBankAccNo1', 'Alternate Account No 1', 'Alternate Account No 1', 'empinfo', 1, 0);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (1815, 'AltBankAccNo2', 'Alternate Account No 2', 'Alternate Account No 2', 'empinfo', 1, 0);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (1816, 'col_code', 'Salary Code', 'Salary Code', 'col_mast', 1, 0);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (1817, 'col_name', 'Salary Head', 'Salary Head', 'col_mast', 1, 0);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (1818, 'AccountCode', 'Account Code', 'Account Code', 'col_mast', 1, 0);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (1819, 'OppAccountCode', 'Opposite Account Code', 'Opposite Account Code', 'col_mast', 1, 0);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (1820, 'BankName', 'Bank Name', 'Bank Name', 'BankMaster', 1, 0);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (1821, 'IFSCCode', 'IFSC Code', 'IFSC Code', 'BankMaster', 1, 0);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory, GridDisp, GridOrder, RefFieldID) VALUES (1822, 'emp_code', 'Employee', 'Employee', 'atten1', 1, 1, 0, 0, 1801);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory, GridDisp, GridOrder, FieldTypeId) VALUES (1823, 'mnth_year', 'Month Year', 'Month Year', 'atten1', 1, 1, 1, 2, 1802);
INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory, GridDisp, GridOrder, FieldTypeId) VALUES (1824, 'Notes', 'Note', 'Note', 'atten1', 1, 1, 1, 3, 1801);
INSERT INTO empinfo (emp_code, emp_t_code, emp_name, Compid, gradeid, gr_code, branchId, br_code, deptId, dept, DesigId, desig, DO_BIRTH, do_join, do_left, sex, EmpStatus, Checker, Freeze, mode, ticket_no, esic_flag, pf_flag, lab_flag, pf_noncont, webflag, DivisionId, UnitId, CategoryId, GroupId) VALUES (2, 'E0002', 'Second Employee', 1, 1, 'Staff', 1, 'Head Office', 1, 'Administration', 1, 'Manager', '1988-06-01', '2023-01-02', '2026-11-20', 'F', 'E', 'Y', 'N', 'Bank', 2, 0, 0, 0, 0, 0, 0, 0, 0, 0);
INSERT INTO EmpPay (emp_code, SlipSrNo, SlipType, month_daily, GradeId, gr_code, BranchId, br_code, DeptId, dept, desigid, ticket_no, Mode_Pay, Freeze, basic, new_basic, a1, a2, d1, d2, net_sal, NetPaid, WebFlag, RedProc, P_Count) VALUES (2, 1, 'M', 'M', 1, 'Staff', 1, 'Head Office', 1, 'Administration', 1, 2, 'Bank', 'N', 20000, 20000, 8000, 4000, 1800, 200, 30000, 30000, 0, 0, 0);
INSERT INTO BatchMast (batchId, BatchCode, BatchFor, Batchsrno, mnth_year, Remark, Date_of_process, FromDate, ToDate, TotalEmps, SettledEmp, Userid, Emp_codes, GradeIds) VALUES (1801, 'P_Nov_2026_1', 0, 1, 202611, 'November 2026', '2026-11-30', '2026-11-01', '2026-11-30', 1, 0, 1, '2', '1');
INSERT INTO EmpPayHis (emp_code, mnth_year, mnth, year, PaidIn, BatchId, SlipSrNo, SlipType, month_daily, GradeId, gr_code, BranchId, br_code, DeptId, dept, desigid, ticket_no, Mode_Pay, Freeze, basic, new_basic, a1, a2, d1, d2, net_sal, NetPaid, tot_day, day_present, day_paid, processed, SupType, SupSubType, WebFlag, RedProc, P_Count) VALUES (2, 202611, 11, 2026, 202611, 1801, 1, 'M', 'M', 1, 'Staff', 1, 'Head Office', 1, 'Administration', 1, 2, 'Bank', 'N', 20000, 13333, 5333, 2667, 1600, 200, 19533, 19533, 30, 20, 20, 'Y', 'P', 'P', 0, 0, 0);
INSERT INTO atten (emp_code, mnth_year, mnth, year, PaidIn, BatchId, gradeid, gr_code, BranchId, DeptId, desigid, ticket_no, Mode_Pay, month_daily, Freeze, basic, new_basic, a1, a2, d1, d2, net_sal, NetPaid, tot_day, day_present, day_paid, processed, SupType, SupSubType, WebFlag, RedProc, P_Count) VALUES (2, 202611, 11, 2026, 202611, 1801, 1, 'Staff', 1, 1, 1, 2, 'Bank', 'M', 'N', 20000, 13333, 5333, 2667, 1600, 200, 19533, 19533, 30, 20, 20, 'Y', 'P', 'P', 0, 0, 0);
-- Leave utility (delete leave records with OTP): the admin's mobile number, where the OTP is sent
UPDATE UA_UserMaster SET Mobile = '9800000001' WHERE UserId = 1;
