/*
 * Hands out the next number for a table and field pair through the DataNo_WebNew counter table,
 * and looks up whether a value occurs in a column. To hand out a number, the code reads the
 * highest TransNo stored for the pair. If there is none, it falls back to the highest value
 * already in the real column. It then inserts the new number as a further counter row. One
 * GetMaxID serializes callers in this process with a static lock, and the other runs inside the
 * caller's transaction. Table and column names are lowercased and matched against a pattern before
 * being pasted into SQL, while values travel as positional OleDb parameters.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Text;
using System.Text.RegularExpressions;

using SylaTec;
using PelriZa.Interface;
using PelriZa.Factory;
using System.Data.Common;
using Microsoft.VisualBasic;

namespace PelriZa
{
	public class DBCommon
	{
		public DBCommon(string mProvider)
		{
		}
		/// <summary>
		/// Replaces whatever the caller's variable held with a new command whose timeout is 300
		/// seconds.
		/// </summary>
		public static void GetCommand(ref System.Data.OleDb.OleDbCommand mCmd1)
		{
			mCmd1 = new System.Data.OleDb.OleDbCommand();
			mCmd1.CommandTimeout = 300;
		}

		/// <summary>
		/// Accepts only word characters, square brackets, $, # and dots, so "dbo.orders" passes and
		/// "orders;x" or a name with a space fails. Callers splice accepted names straight into SQL
		/// text.
		/// </summary>
		private static bool IsSafeIdentifier(string name)
		{
			return name != null && Regex.IsMatch(name, @"^[\w\[\]$#.]+$");
		}

		/// <summary>
		/// Shared by every GetMaxID call without a transaction, so only one such call in this
		/// process reads and inserts a counter at a time.
		/// </summary>
		private static readonly object maxIdLock = new object();

		/// <summary>
		/// Returns the issued number, or 0 if a name fails the pattern check or if the first try
		/// and all 10 retries throw. Each failure is logged before the next try.
		/// </summary>
		public static int GetMaxID(string tableName,string fieldName,string mProvider)
		{
            IDatabase db= SpineDatabaseFactory.CreateFactory(mProvider);

            OleDbCommand dbCmd1 = new OleDbCommand();
            OleDbParameterCollection pc = null;
            pc = dbCmd1.Parameters; 
			
			StringBuilder  strSql=null;
			int iCnt=0,iRes=0;		
			bool bRes=false;
			int iRetryAttempts = 0;
			// Names are lowercased before the check and before being stored, so "Orders" and
			// "orders" share one counter row.
			tableName=tableName.ToLower();
			fieldName=fieldName.ToLower();
			if(!IsSafeIdentifier(tableName) || !IsSafeIdentifier(fieldName))
			{
				return 0;
			}
			// The lock covers the whole retry loop, so a failing call keeps other callers waiting
			// through all of its retries.
			lock(maxIdLock)
			while(true)
			{
				try
				{
					strSql=new StringBuilder();
					strSql.Append(" Select Max(TransNo) as MaxNo from DataNo_WebNew where ");
					strSql.Append(" TabName=? And FieldName=? ");
					// One parameter collection is reused for every statement, so it is cleared
					// before each statement's parameters are added.
					pc.Clear(); 
					pc.Add("@TabName", OleDbType.VarChar);
					pc.Add("@FieldName", OleDbType.VarChar);
					pc["@TabName"].Value = tableName; 
					pc["@FieldName"].Value = fieldName; 
					using (System.Data.Common.DbDataReader objDataReader =db.ExecReader (strSql.ToString(),pc))
					{
						if(objDataReader.HasRows)
						{
							objDataReader.Read();							
							// MAX over no matching rows yields NULL, which turns into an empty
							// string, and Val gives 0 for it. That sets bRes to fall back to the
							// real table. For a stored maximum of 41, the number issued is 42.
							if(Conversion.Val(objDataReader[0].ToString())==0)
							{
								bRes=true;							
							}
							else
							{
								iCnt=(int)Conversion.Val(objDataReader[0].ToString())+1;
							}
						}            
						objDataReader.Close();
					}

					// The first number for a pair continues from existing data: a column whose
					// largest value is 7 gives 8, and an empty table gives 1.
					if(bRes)
					{
						strSql.Remove(0,strSql.Length);				
						strSql.Append(" Select Max(");
						strSql.Append(fieldName);
						strSql.Append(") as MaxNo from ");
						strSql.Append(tableName);
						// This query has no placeholders, so the collection is emptied and nothing
						// is bound.
						pc.Clear(); 
						using (System.Data.Common.DbDataReader objDataReader =db.ExecReader (strSql.ToString(),pc))
						{
							if(objDataReader.HasRows)
							{
								objDataReader.Read();							
								if(Conversion.Val(objDataReader[0].ToString())==0)
								{
									iCnt=1;							
								}
								else
								{
									iCnt=(int)Conversion.Val(objDataReader[0].ToString())+1;
								}
							}            
							objDataReader.Close();
						}
					}
				
					// Each number is recorded as a new counter row rather than by updating one, so
					// the next call's MAX picks it up.
					strSql.Remove(0,strSql.Length);
					strSql.Append("Insert Into DataNo_WebNew ");
					strSql.Append(" (TransNo, TabName, FieldName) Values (?, ?, ?) ");
					pc.Clear(); 
					pc.Add("@TransNo", OleDbType.Integer);
					pc.Add("@TabName", OleDbType.VarChar);
					pc.Add("@FieldName", OleDbType.VarChar);
					pc["@TransNo"].Value = iCnt; 
					pc["@TabName"].Value = tableName; 
					pc["@FieldName"].Value = fieldName; 
					iRes = db.ExecNonQuery(strSql.ToString(),pc);
					return iCnt;
				}
				catch(Exception ex)
				{
					Type objErrType = System.Type.GetType("PelriZa.DBCommon");
					ExceptionHandler.ExceptionLog("Can not save DataNo_WebNew .",ex,objErrType,ExceptionHandler.ExceptionType.SpineUserException);
					if(iRetryAttempts<10)
					{
						iRetryAttempts+=1;
						continue;
					}
					else
					{
						return 0;
					}				
				}
			}
		}

	    /// <summary>
	    /// Same steps as the other GetMaxID, but every statement goes through objTrans and there is
	    /// no process lock. The count is visible to others only if the caller commits. Retries run
	    /// inside the same transaction.
	    /// </summary>
	    public static int GetMaxID(string tableName,string fieldName,string mProvider, IDatabase objTrans)
		{
            OleDbCommand dbCmd1 = new OleDbCommand();
            OleDbParameterCollection pc = null;
            pc = dbCmd1.Parameters; 			
            
			StringBuilder  strSql=null;
			int iCnt=0,iRes=0;			
			bool bRes=false;
			int iRetryAttempts = 0;
			tableName=tableName.ToLower();
			fieldName=fieldName.ToLower();
			if(!IsSafeIdentifier(tableName) || !IsSafeIdentifier(fieldName))
			{
				return 0;
			}
			while(true)
			{
			 try
			 {
				strSql=new StringBuilder();
				strSql.Append(" Select Max(TransNo) as MaxNo from DataNo_WebNew where ");
				strSql.Append(" TabName=? And FieldName=? ");
				pc.Clear(); 
				pc.Add("@TabName", OleDbType.VarChar);
				pc.Add("@FieldName", OleDbType.VarChar);
				pc["@TabName"].Value = tableName; 
				pc["@FieldName"].Value = fieldName; 
				// The counter rows of this table and field are first updated to their own value, so
				// they stay locked until the caller's transaction ends: another transaction asking
				// for the same counter waits here, then reads the number given out by this one.
				objTrans.ExecTrans(" Update DataNo_WebNew Set TransNo=TransNo where TabName=? And FieldName=? ",pc);
				// Reuses the two parameters just bound for the UPDATE, since the SELECT has the
				// same placeholders in the same order.
				using (System.Data.Common.DbDataReader objDataReader =objTrans.TransReader (strSql.ToString(),pc))
				{
					if(objDataReader.HasRows)
					{
						objDataReader.Read();							
						if(Conversion.Val(objDataReader[0].ToString())==0)
						{
							bRes=true;							
						}
						else
						{
							iCnt=(int)Conversion.Val(objDataReader[0].ToString())+1;
						}
					}            
					objDataReader.Close();
				}
				if(bRes)
				{
					strSql.Remove(0,strSql.Length);				
					strSql.Append(" Select Max(");
					strSql.Append(fieldName);
					strSql.Append(") as MaxNo from ");
					strSql.Append(tableName);
					pc.Clear(); 
					using (System.Data.Common.DbDataReader objDataReader =objTrans.TransReader (strSql.ToString(),pc))
					{
						if(objDataReader.HasRows)
						{
							objDataReader.Read();							
							if(Conversion.Val(objDataReader[0].ToString())==0)
							{
								iCnt=1;							
							}
							else
							{
								iCnt=(int)Conversion.Val(objDataReader[0].ToString())+1;
							}
						}            
						objDataReader.Close();
					}
				}
				strSql.Remove(0,strSql.Length);
				strSql.Append("Insert Into DataNo_WebNew ");
				strSql.Append(" (TransNo, TabName, FieldName) Values (?, ?, ?) ");
				pc.Clear(); 
				pc.Add("@TransNo", OleDbType.Integer);
				pc.Add("@TabName", OleDbType.VarChar);
				pc.Add("@FieldName", OleDbType.VarChar);
				pc["@TransNo"].Value = iCnt; 
				pc["@TabName"].Value = tableName; 
				pc["@FieldName"].Value = fieldName; 
				// ExecTrans runs the insert inside the caller's transaction, so the counter row is
				// kept or discarded together with the caller's own work.
				iRes=objTrans.ExecTrans(strSql.ToString(),pc);
				return iCnt;
				}
				catch(Exception ex)
				{
					Type objErrType = System.Type.GetType("PelriZa.DBCommon");
					ExceptionHandler.ExceptionLog("Can not save DataNo_WebNew .",ex,objErrType,ExceptionHandler.ExceptionType.SpineUserException);
					if(iRetryAttempts<10)
					{
						iRetryAttempts+=1;
						continue;
					}
					else
					{
						return 0;
					}				
				}
			}
		}
		/// <summary>
		/// Returns the matching column value converted to T, or the conversion of null when the
		/// names fail the check, no row matches, or the query throws. For a reference type such as
		/// string, the miss case gives null.
		/// </summary>
		public static T IsRecordExist<T>(string tableName, string fieldName, T fieldValue, OleDbType DbType, string mProvider)
		{
            IDatabase db = SpineDatabaseFactory.CreateFactory(mProvider);
			
			StringBuilder strSql=null;
			OleDbCommand dbCmd1 = new OleDbCommand();
            OleDbParameterCollection pc = null;
            pc = dbCmd1.Parameters; 

			tableName=tableName.ToLower();
			fieldName=fieldName.ToLower();

			object res =null;
	
			try
			{
				if(!IsSafeIdentifier(tableName) || !IsSafeIdentifier(fieldName))
				{
					return (T)Convert.ChangeType(res, typeof(T));
				}
				strSql=new StringBuilder();
				strSql.Append(" Select distinct ");
				strSql.Append(fieldName);
				strSql.Append("  FROM  ");
				strSql.Append(tableName);
				// "1=1" lets the real condition be appended with AND.
				strSql.Append(" WHERE 1=1 ");
				strSql.Append(" AND ");
				strSql.Append(fieldName);
				strSql.Append(" = ? ");
				
				pc.Clear(); 
				// OleDb binds by the position of ?, so the "@" name only serves to look the
				// parameter up again on the next line.
				pc.Add("@" + fieldName, DbType);
				pc["@" + fieldName].Value = fieldValue; 
				
				using (System.Data.Common.DbDataReader objDataReader =db.ExecReader (strSql.ToString(),pc))
				{
					if (objDataReader!=null)
					{
						if(objDataReader.HasRows==true) 
						{
							objDataReader.Read();
							// Returns the first row's value while the using block still disposes
							// the reader. With DISTINCT on an equality filter, at most one
							// distinct value can come back.
							return (T)Convert.ChangeType(objDataReader[0], typeof(T)); 
						}
						objDataReader.Close();
					}
				}				
				return (T)Convert.ChangeType(res, typeof(T)); 
			}
			catch(Exception ex)
			{
				Type objErrType = System.Type.GetType("PelriZa.DBCommon");
				ExceptionHandler.ExceptionLog("Can not fetch record.",ex,objErrType,ExceptionHandler.ExceptionType.SpineUserException);
				return (T)Convert.ChangeType(res, typeof(T));				
			}

		}

        /// <summary>
        /// Differs from the generic overload by putting mProvider before the value. Returns true
        /// when at least one row matches, and false on a miss, a rejected name, or an exception,
        /// which is logged.
        /// </summary>
        public static bool IsRecordExist<T>(string tableName, string fieldName, string mProvider, T fieldValue, OleDbType DbType)
		{
            IDatabase db = SpineDatabaseFactory.CreateFactory(mProvider);
			
			StringBuilder strSql=null;
			OleDbCommand dbCmd1 = new OleDbCommand();
            OleDbParameterCollection pc = null;
            pc = dbCmd1.Parameters; 
			tableName=tableName.ToLower();
			fieldName=fieldName.ToLower();

			bool res =false;
	
			try
			{
				if(!IsSafeIdentifier(tableName) || !IsSafeIdentifier(fieldName))
				{
					return false;
				}
				strSql=new StringBuilder();
				strSql.Append(" Select distinct ");
				strSql.Append(fieldName);
				strSql.Append("  FROM  ");
				strSql.Append(tableName);
				strSql.Append(" WHERE 1=1 ");
				strSql.Append(" AND ");
				strSql.Append(fieldName);
				strSql.Append(" = ? ");
				
				pc.Clear(); 
				pc.Add("@" + fieldName, DbType);
				pc["@" + fieldName].Value = fieldValue; 
				
				using (System.Data.Common.DbDataReader objDataReader =db.ExecReader (strSql.ToString(),pc))
				{
					if (objDataReader!=null)
					{
						if(objDataReader.HasRows==true) 
                            res = true;
						objDataReader.Close();
			
					}
				}
				return res;
			}
			catch(Exception ex)
			{
				Type objErrType = System.Type.GetType("PelriZa.DBCommon");
				ExceptionHandler.ExceptionLog("Can not fetch record.",ex,objErrType,ExceptionHandler.ExceptionType.SpineUserException);
				return false;
			} 
		}
	}
}
