namespace Persistency.DAL.Mapper
{
}
