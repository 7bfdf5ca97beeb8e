/*
 * Orderings a filter can choose: by node id, by node order, or by both.
 */
namespace SingletonLogger.Logger.Persistency.Model.Filters
{
  public enum OrderBy
  {
    node_id,
    node_order,
    node_id_and_node_order
  }
}
