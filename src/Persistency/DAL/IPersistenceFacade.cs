/*
 * Declares the public persistence entry point with the same kinds of operations as IMapper. Every
 * Get and RecreateTable also takes a class-name argument naming the data to work on. Set, Remove,
 * ClearCache and CloseDatabase take none. It adds RecreateDatabase for the whole store.
 */
using System;
using System.Collections.Generic;
using SingletonLogger.Logger;
using SingletonLogger.Logger.Persistency.Model;

using Persistency.DAL;

namespace Persistency.DAL
{
    public interface IPersistenceFacade
    {
        void ClearCache();
        List<Object> Get(String className);
        List<Object> Get(Object entity, String className);
        List<Object> Get(Object entity, Object filter, String className);
        List<Object> Get(Object entity, Object filter1, Object filterObj2, String className);
        Object Get(Guid uid, String className);
        void Set(Object obj);
        void Remove(Object obj, Boolean isRealDelete);
        void Remove(Object obj, Object objFilter, Boolean isRealDelete);
        void RecreateTable(String className);
        void RecreateDatabase();
        void CloseDatabase();
    }
}
