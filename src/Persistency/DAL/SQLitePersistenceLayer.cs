/*
 * Supplies the SQLite-backed persistence layer as one shared instance, created lazily through
 * GetInstance. Its GetMappers hands out a table of model mappers keyed by class name.
 */
using Persistency.DAL.SQLite;
using System.Collections;

namespace Persistency.DAL
{
    internal class SQLitePersistenceLayer : AbstractPersistenceLayer
    {

        #region Singleton

        /// <summary>
        /// The shared instance; it stays null until GetInstance is first read.
        /// </summary>
        private static SQLitePersistenceLayer m_layer;

        public static SQLitePersistenceLayer GetInstance
        {
            get
            {
                // The first read creates the layer, and every later read returns that same object.
                if (m_layer == null)
                {
                    m_layer = new SQLitePersistenceLayer();
                }

                return m_layer;
            }
        }

        #endregion

        #region PersistenceLayer methods

        /// <summary>
        /// Returns a new table with one mapper per model class, keyed by its class name; all work
        /// on SQLiteDAL's default database.
        /// </summary>
        public override Hashtable GetMappers()
        {
            // A new table on each call, so callers never share mapper objects. Hashtable.Add
            // throws ArgumentException if two mappers report the same className.
            Hashtable mappers = new Hashtable();
            mappers.Add(SQLiteTreeNodeMapper.className, new SQLiteTreeNodeMapper());
            mappers.Add(MeasNodeMapper.className, new MeasNodeMapper());
            mappers.Add(CategoryDetailMapper.className, new CategoryDetailMapper());
            mappers.Add(USBasicMapper.className, new USBasicMapper());
            mappers.Add(TemperatureMapper.className, new TemperatureMapper());

            return mappers;
        }

        #endregion

    }
}
