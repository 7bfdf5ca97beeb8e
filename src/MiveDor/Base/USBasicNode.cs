namespace MiveDor.Base
{
	/// <summary>
	/// Defined Ultrasound node.
	/// </summary>
	class USBasicNode : EndPointNode
	{
		#region Constructor
		
		public USBasicNode() 
		{
			// The prefix and soft id identify this node type; m_softId is kept as the text
			// "0x020A", not as a number.
			m_prefix_name = "US Basic";
			m_softId = "0x020A";
		}

		#endregion

	}
}
