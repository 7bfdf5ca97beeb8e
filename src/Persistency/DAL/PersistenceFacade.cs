using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace Persistency.DAL
{
    /// <summary>
    /// Class implements the Singleton pattern that his mentioned in "facade/persistency" design pattern.
    /// </summary>
    public class PersistenceFacade : IPersistenceFacade
    {
        #region private members

        /// <summary>
        /// class instance.
        /// </summary>
        private static PersistenceFacade m_facade;

        /// <summary>
        /// persistent layer
        /// </summary>
        private IPersistenceFacade m_persistantLayer;

        /// <summary>
        /// type of the persistent layer.
        /// </summary>
        private PersistenceLayerFactory.PersistenceLayerType m_type;

        /// <summary>
        /// level of the laziness;
        /// </summary>
        protected int m_level;

        /// <summary>
        /// Depth of the actual call
        /// </summary>
        private int m_callDepth;
        #endregion

        #region singleton pattern

        /// <summary>
        /// private c'tor for singleton
        /// </summary>
        private PersistenceFacade()
        {
            // create a culturee-info
            var cultureInfo = new CultureInfo("en-US");

            // assign culturee-info to actual thread
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;

            // assign initial type
            m_type = PersistenceLayerFactory.PersistenceLayerType.PostGreSQL;

            // set the initial value for persistence type
            m_persistantLayer = PersistenceLayerFactory.GetPersistenceLayer(m_type);
        }
        #endregion

        #region IPersistenceLayerMapper Members

        /// <summary>
        /// empties the cache.
        /// </summary>
        public void ClearCache()
        {
            m_persistantLayer.ClearCache();

        }

        /// <summary>
        /// gets all entities of a class with no filter
        /// </summary>
        /// <param name="className"> class name</param>
        /// <returns>list of objects</returns>
        public List<object> Get(string className)
        {
            return m_persistantLayer.Get(className);
        }

        /// <summary>
        /// gets entities of a class with a filter
        /// </summary>
        /// <param name="entity"> entity</param>
        /// <param name="className"> class name</param>
        /// <returns>list of objects</returns>
        public List<object> Get(object entity, string className)
        {
            return m_persistantLayer.Get(entity, className);
        }

        /// <summary>
        /// gets entities of a class with a filter
        /// </summary>
        /// <param name="entity"> entity</param>
        /// <param name="filterObj"> filter object</param>
        /// <param name="className"> class name</param>
        /// <returns>list of objects</returns>
        public List<object> Get(object entity, object filterObj, string className)
        {
            return m_persistantLayer.Get(entity, filterObj, className);
        }

        /// <summary>
        /// gets entities of a class with a filter
        /// </summary>
        /// <param name="entity"> entity</param>
        /// <param name="filterObj1"> filter object 1</param>
        /// <param name="filterObj2"> filter object 2</param>
        /// <param name="className"> class name</param>
        /// <returns>list of objects</returns>
        public List<object> Get(object entity, object filterObj1, object filterObj2, string className)
        {
            return m_persistantLayer.Get(entity, filterObj1, filterObj2, className);
        }

        /// <summary>
        /// Get an item based on the GUID, searches all caches.
        /// </summary>
        /// <param name="uid">GUID of interest.</param>
        /// <param name="className"> class name</param>
        /// <returns>Object</returns>
        public object Get(Guid uid, string className)
        {
            return m_persistantLayer.Get(uid, className);
        }

        /// <summary>
        /// inserts an object into db
        /// </summary>
        /// <param name="obj">entity</param>
        public void Set(object obj)
        {
            m_persistantLayer.Set(obj);
        }

        /// <summary>
        /// Removes object from database.
        /// </summary>
        public void Remove(object obj, bool isRealDelete)
        {
            m_persistantLayer.Remove(obj, isRealDelete);
        }

        /// <summary>
        /// Removes object from database.
        /// </summary>
        public void Remove(object obj, object objFilter, bool isRealDelete)
        {
            m_persistantLayer.Remove(obj, objFilter, isRealDelete);
        }

        /// <summary>
        /// recreates a table for a class
        /// </summary>
        /// <param name="className"> class name</param>
        public void RecreateTable(string className)
        {
            m_persistantLayer.RecreateTable(className);
        }

        /// <summary>
        /// recreates the whole database
        /// </summary>
        public void RecreateDatabase()
        {
            m_persistantLayer.RecreateDatabase();
        }

        /// <summary>
        /// closes database
        /// </summary>
        public void CloseDatabase()
        {
            m_persistantLayer.CloseDatabase();
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets the instance of this class
        /// </summary>
        public static PersistenceFacade GetInstance
        {
            get
            {
                // The instance is created on first access. Every later call returns the same
                // object, so its depth and laziness settings are global.
                if (m_facade == null)
                {
                    m_facade = new PersistenceFacade();
                }

                return m_facade;
            }
        }

        /// <summary>
        /// gets or sets the type of persistence layer
        /// </summary>
        public PersistenceLayerFactory.PersistenceLayerType Type
        {
            get { return m_type; }
            set
            {
                m_type = value;
                // Changing the type builds a new layer. Caches held by the previous layer are not
                // carried over.
                m_persistantLayer = PersistenceLayerFactory.GetPersistenceLayer(value);
            }
        }

        /// <summary>
        /// Gets or sets level of the laziness.
        /// </summary>
        public int LazynessLevel
        {
            get { return m_level; }
            set { m_level = value; }
        }

        /// <summary>
        /// Gets or sets the depth of call.
        /// </summary>
        public int CallDepth
        {
            get { return m_callDepth; }
            set { m_callDepth = value; }
        }
        #endregion

    }
}
