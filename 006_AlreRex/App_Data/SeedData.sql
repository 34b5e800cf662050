-- Rows a first start needs: one company, the admin user, the menus that the controllers
-- MenuAccessFilter and OnActionFilter attributes name, with full rights for the admin group
-- (GroupId 1), and the current salary month (December 2026, unlocked).
-- Admin sign-in: user admin, password admin123. The password is stored as
-- GlobalFunctions.SpineEncrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), "admin123"),
-- the value the sign-in code decrypts with SpineDecrypt and compares.

INSERT INTO user_info (compid, com_name) VALUES (1, 'My Company');

INSERT INTO UA_UserMaster (UserId, UserName, UserPass, GroupId, UserMapId) VALUES (1, 'admin', 'VLMrCfor4uJzSVa4ygjnMQ==', 1, 0);

INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (1, 'Config PasswordPolicy', 'AppSettings', 'Config', 'PasswordPolicy', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (2, 'Company List', 'PayMaster', 'Company', 'List', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (6, 'Users List', 'Menu', 'Users', 'List', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (41, 'EmployeeMaster List', 'PayMaster', 'EmployeeMaster', 'List', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (49, 'LeaveUtility Index', 'LeaveMaster', 'LeaveUtility', 'Index', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (50, 'LeaveReport Index', 'LeaveMaster', 'LeaveReport', 'Index', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (64, 'SalaryStructureMultiple Index (type=s)', 'PaySalary', 'SalaryStructureMultiple', 'Index', 'type=s', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (71, 'PrintPayslip1 Index (payType=m)', 'PaySalary', 'PrintPayslip1', 'Index', 'payType=m', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (72, 'PrintPayslip1 Index (payType=y)', 'PaySalary', 'PrintPayslip1', 'Index', 'payType=y', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (73, 'PrintPayslip1 Index (payDel=1)', 'PaySalary', 'PrintPayslip1', 'Index', 'payDel=1', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (81, 'TaxProjector Index', 'TaxManager', 'TaxProjector', 'Index', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (82, 'TaxProjector TransferTDSinLastMonth_Flat20Per', 'TaxManager', 'TaxProjector', 'TransferTDSinLastMonth_Flat20Per', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (98, 'JV Index', 'PaySalary', 'JV', 'Index', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (100, 'Supplementary Run', 'PaySalary', 'Supplementary', 'Run', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (101, 'Supplementary Edit', 'PaySalary', 'Supplementary', 'Edit', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (102, 'Supplementary Delete', 'PaySalary', 'Supplementary', 'Delete', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (104, 'FinalSettlement Index', 'PaySalary', 'FinalSettlement', 'Index', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (106, 'FinalSettlement GetFinalSettlementData', 'PaySalary', 'FinalSettlement', 'GetFinalSettlementData', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (110, 'CTC Index', 'EmpCTC', 'CTC', 'Index', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (120, 'PrintPayslip1 Index (payType=s)', 'PaySalary', 'PrintPayslip1', 'Index', 'payType=s', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (133, 'SalaryStructureMultiple Index (type=p)', 'PaySalary', 'SalaryStructureMultiple', 'Index', 'type=p', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (147, 'EmployeeMaster MakerList', 'PayMaster', 'EmployeeMaster', 'MakerList', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (148, 'EmployeeMaster CheckerList', 'PayMaster', 'EmployeeMaster', 'CheckerList', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (149, 'SalaryStructureMultiple Index (type=p)', 'PaySalary', 'SalaryStructureMultiple', 'Index', 'type=p', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (152, 'Config Budget', 'AppSettings', 'Config', 'Budget', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (154, 'PrintPayslip1 Index (payType=a)', 'PaySalary', 'PrintPayslip1', 'Index', 'payType=a', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (166, 'NomineeReport Report', 'PayMaster', 'NomineeReport', 'Report', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (168, 'SalaryPayment List', 'PaySalary', 'SalaryPayment', 'List', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (169, 'SalaryPayment ManagePayment (type=auth)', 'PaySalary', 'SalaryPayment', 'ManagePayment', 'type=auth', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (170, 'SalaryPayment ManagePayment (type=make)', 'PaySalary', 'SalaryPayment', 'ManagePayment', 'type=make', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (189, 'MergeCCMaster Index', 'PayMaster', 'MergeCCMaster', 'Index', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (195, 'EmployeeMaster ReviewerList', 'PayMaster', 'EmployeeMaster', 'ReviewerList', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (196, 'SalaryStructureMultiple Index (type=p)', 'PaySalary', 'SalaryStructureMultiple', 'Index', 'type=p', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (197, 'Form12BAA Index', 'TaxManager', 'Form12BAA', 'Index', '', 'Y');
INSERT INTO UA_MenuInfo (MenuId, MenuName, menu_area, menu_contrl, menu_action, menu_para, menu_allow) VALUES (200, 'Config Masters', 'AppSettings', 'Config', 'Masters', '', 'Y');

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

INSERT INTO month (mnth, year, tot_day, wkly_off, paidholiday, lock_st, status, DTFrom, DTto, DtFrom1, DtTo1) VALUES (12, 2026, 31, 0, 0, '', 0, '2026-12-01', '2026-12-31', '2026-12-01', '2026-12-31');
