/*
 * A persistence layer reached through a shared instance that is created on first use; its mapper
 * table is empty.
 */
using Persistency.DAL.Mapper;
using System.Collections;

namespace Persistency.DAL
{
    internal class PostGreSQLPersistenceLayer : AbstractPersistenceLayer
    {

        #region Singleton

        private static PostGreSQLPersistenceLayer m_layer;

        public static PostGreSQLPersistenceLayer GetInstance
        {
            get
            {
                // The first access creates the instance, and later accesses return that same
                // object.
                if (m_layer == null)
                {
                    m_layer = new PostGreSQLPersistenceLayer();
                }

                return m_layer;
            }
        }

        #endregion

        #region PersistenceLayer methods
        
        public override Hashtable GetMappers()
        {
           
            // Returns a new, empty table on each call, so callers get no mappers from this layer.
            System.Collections.Hashtable mappers = new Hashtable();
            
            return mappers;
        }

        #endregion

    }
}
