using Persistency.DAL.Mapper;

namespace Persistency.DAL
{
    /// <summary>
    /// Makes the persistence layer of a storage backend.
    /// </summary>
    public static class PersistenceLayerFactory
    {
        public enum PersistenceLayerType { SQLite, PostGreSQL }

        /// <summary>
        /// Gives a new layer over the mappers of the backend's persistence layer.
        /// </summary>
        public static IPersistenceFacade GetPersistenceLayer(PersistenceLayerType type)
        {
            if (type == PersistenceLayerType.SQLite)
            {
                return new MapperPersistenceLayer(SQLitePersistenceLayer.GetInstance);
            }
            return new MapperPersistenceLayer(PostGreSQLPersistenceLayer.GetInstance);
        }
    }
}
