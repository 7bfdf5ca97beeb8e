/*
 * Base for mappers that read and write one kind of entity. Subclasses supply the queries, writes,
 * removes and table handling, while this class holds a cache keyed by the string form of a Guid.
 * Get(Guid) answers from that cache and otherwise asks GetFromStorage without adding the result;
 * entries can only come in through cacheList.
 */
using System;
using System.Collections.Generic;

namespace Persistency.DAL
{
    abstract class PersistenceLayerMapper: IMapper
    {
        Dictionary<string, object> m_cache_list = new Dictionary<string, object>();

        /// <summary>
        /// Reset together with the cache in ClearCache; being protected, any other use is in
        /// subclasses.
        /// </summary>
        protected bool m_data_sync = false;

        public abstract List<object> Get(object entity);

        public abstract List<object> Get(object entity, object filter);

        public abstract List<object> Get(object entity, object filter1, object filter2);

        public abstract List<object> Get();

        public virtual void ClearCache()
        {
            m_cache_list.Clear();
            m_data_sync = false;
        }

        public virtual object Get(Guid uid)
        {
            if (m_cache_list.ContainsKey(uid.ToString()))
            {
                return m_cache_list[uid.ToString()];
            }
            else
            {
                return GetFromStorage(uid);
            }

        }

        protected Dictionary<string, object> cacheList
        {
            get
            {
                return m_cache_list;
            }
            set
            {
                m_cache_list = value;
            }
        }

        public abstract void Set(object obj);

        public abstract object GetFromStorage(Guid uid);

        public abstract void Remove(object obj, bool isRealDelete);

        public abstract void Remove(object obj, object objFilter, bool isRealDelete);

        public abstract void RecreateTable();

        public abstract void CloseDatabase();

    }
}
