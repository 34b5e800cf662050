/*
 * Contract to save, delete and list T items, and fetch one by U.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace SylaTec.Interface
{
    public interface IManager<T, U>
    {
        String Save(T obj);
        String Delete(T obj);
        List<T> GetList();
        T GetItem(U obj);
    }
}
