/*
 * Same operations as IManager, but save and delete return integers.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace SylaTec.Interface
{
    public interface IMaster<T, U>
    {
        int Save(T obj);
        int Delete(T obj);
        List<T> GetList();
        T GetItem(U obj);
    }
}
