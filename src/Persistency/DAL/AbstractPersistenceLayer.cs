/*
 * Base type for persistence layers; each one returns its mappers as a Hashtable.
 */
using System.Collections;
using Persistency.DAL.Mapper;

namespace Persistency.DAL
{
    internal abstract class AbstractPersistenceLayer
    {
        public abstract Hashtable GetMappers();
    }
}
