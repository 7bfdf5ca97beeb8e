using System;

/// <summary>
/// The Order filter tells in which order the data should be presented after a 'get' operation.
/// This filter cannot be used as a search filter, but as a request from the user to present data in a 
/// certain way.
/// </summary>
namespace SingletonLogger.Logger.Persistency.Model.Filters
{
    /// <summary>
    /// Holds only a sort request, never a search condition. It cannot change after construction,
    /// since p_order_By has no setter.
    /// </summary>
    public class OrderFilter
    {
        private OrderBy m_orderBy;

        public OrderBy p_order_By { get { return m_orderBy; } }

        public OrderFilter(OrderBy orderBy)
        {
            m_orderBy = orderBy;
        }

        public override String ToString()
        {
            return String.Format("orderBy {0}", m_orderBy);
        }
    }

}
