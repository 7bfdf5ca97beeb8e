/*
 * Declares the contract of a data-access mapper: fetching objects all at once, by one or two
 * filters or by Guid, storing them, removing them with a real-delete flag, and recreating its
 * table, clearing its cache and closing its database.
 */
using System;
using System.Collections.Generic;


namespace Persistency.DAL
{
    interface IMapper
    {
        List<Object> Get();
        List<Object> Get(Object filter);
        List<Object> Get(Object entity, Object filter);
        List<Object> Get(Object entity, Object filterObj1, Object filterObj2);
        Object Get(Guid uid);
        void Set(Object obj);
        void Remove(Object obj, Boolean isRealDelete);
        void Remove(Object obj, Object objFilter, Boolean isRealDelete);
        void RecreateTable();
        void ClearCache();
        void CloseDatabase();
    }
}
