namespace Persistency.DAL
{
    public static class PersistenceLayerFactory
    {
        public enum PersistenceLayerType { SQLite, PostGreSQL }
        public static IPersistenceFacade GetPersistenceLayer(PersistenceLayerType type) { throw new System.NotImplementedException(); }
    }
}
