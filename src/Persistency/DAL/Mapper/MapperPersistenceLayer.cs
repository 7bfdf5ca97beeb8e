using System;
using System.Collections;
using System.Collections.Generic;

namespace Persistency.DAL.Mapper
{
    /// <summary>
    /// Persistence layer that hands every call to the mapper of the class concerned. The mappers
    /// come from an AbstractPersistenceLayer and are made once per layer.
    /// </summary>
    internal class MapperPersistenceLayer : IPersistenceFacade
    {
        #region private members

        /// <summary>
        /// mappers keyed by the class name they map.
        /// </summary>
        private Hashtable m_mappers;

        #endregion

        #region constructors

        public MapperPersistenceLayer(AbstractPersistenceLayer layer)
        {
            m_mappers = layer.GetMappers();
        }

        #endregion

        #region IPersistenceFacade Members

        public void ClearCache()
        {
            foreach (IMapper mapper in m_mappers.Values)
            {
                mapper.ClearCache();
            }
        }

        public List<object> Get(string className)
        {
            return GetMapper(className).Get();
        }

        public List<object> Get(object entity, string className)
        {
            return GetMapper(className).Get(entity);
        }

        public List<object> Get(object entity, object filter, string className)
        {
            return GetMapper(className).Get(entity, filter);
        }

        public List<object> Get(object entity, object filterObj1, object filterObj2, string className)
        {
            return GetMapper(className).Get(entity, filterObj1, filterObj2);
        }

        public object Get(Guid uid, string className)
        {
            return GetMapper(className).Get(uid);
        }

        public void Set(object obj)
        {
            GetMapper(obj.GetType().Name).Set(obj);
        }

        public void Remove(object obj, bool isRealDelete)
        {
            GetMapper(obj.GetType().Name).Remove(obj, isRealDelete);
        }

        public void Remove(object obj, object objFilter, bool isRealDelete)
        {
            GetMapper(obj.GetType().Name).Remove(obj, objFilter, isRealDelete);
        }

        public void RecreateTable(string className)
        {
            GetMapper(className).RecreateTable();
        }

        /// <summary>
        /// recreates the table of every mapper
        /// </summary>
        public void RecreateDatabase()
        {
            foreach (IMapper mapper in m_mappers.Values)
            {
                mapper.RecreateTable();
            }
        }

        public void CloseDatabase()
        {
            foreach (IMapper mapper in m_mappers.Values)
            {
                mapper.CloseDatabase();
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Gives the mapper of a class; a class without mapper fails with its name.
        /// </summary>
        private IMapper GetMapper(string className)
        {
            IMapper mapper = m_mappers[className] as IMapper;
            if (mapper == null)
            {
                throw new Exception(string.Format("No mapper for class {0}.", className));
            }
            return mapper;
        }

        #endregion
    }
}
