/*
 * Describes one node of a monitored equipment tree, which can fill itself in as a randomly placed
 * child of an existing node list. Generate takes the smallest free id and hangs low ids directly
 * under the root. Higher ids go under a random node still above the depth limit, and the node is
 * then named after its level. The limits are instance fields that Generate overwrites, so they
 * carry over to later calls on the same node.
 */
using System;
using System.Linq;
using System.Collections;
using System.Xml;                // for xml
using System.IO;                 // FileStream StreamWriter StreamReader 等用于文件保存操作类

namespace MiveDor
{
    public class Node
    {
        public int m_id;
        public string m_prefix_name;            /// 当前设备名前缀，比如（设备名为supplyN66那么prefix_name就是supply）  
                                                /// 这个结构类型为了提高效率同时提取出来之后就不用再读取xml文件才得到
        public string m_name;                   /// 名字
        public string m_softId;                 /// 软件ID
        public int m_parentId;                  /// 父亲ID
        public int m_level;                     /// 结点等级，注意  The uppermost level is 1
        public int m_order;                     /// 重载的时候要优先处理ID小的结点
        public int m_nodeKey;                   /// 当该node在传感器配置的节点个数
        public string m_type;                   /// 监测类型，MONIT_TYPE_MAP_OVERALL 等等

        /// <summary>
        /// Defaults only: Generate replaces MAX_LEVEL with its level argument and may raise
        /// MIN_LEVEL1_NODES, and both changes persist on this instance.
        /// </summary>
        private int MAX_LEVEL = 5;              /// 树的最大高度
        private int MIN_LEVEL1_NODES = 3;       /// 第一层树枝个数下限

        /// <summary>
        /// Sets only the node key; id, parent and level stay zero and names stay null.
        /// </summary>
        public Node()
        {
            m_nodeKey = 1;
        }
        
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="id">编号</param>
        /// <param name="name">名字</param>
        /// <param name="parentId">父亲</param>
        /// <param name="nodeKey">该节点(单个)支持的监测类型</param>
        public Node(int id, string name, int parentId, int nodeKey)
        {
            m_id = id;
            m_name = name;
            m_parentId = parentId;
            m_nodeKey = nodeKey;
        }

        /// <summary>
        /// 自动录入结点,随机选择父节点(level 1树枝节点除外)
        /// </summary>
        /// <param name="nodelist">已经得到的树枝结点</param>
        /// <param name="rootNode">树根</param>
        /// <returns></returns>
        public virtual string Generate(ArrayList nodelist, int rootNode, int level)
        {
            Random r = new Random();
            bool overload = true;
            m_nodeKey = 1;
            MAX_LEVEL = level;
            // With a depth limit of 1, every id up to 100000 attaches straight to the root at
            // level 1.
            if (level == 1)
                MIN_LEVEL1_NODES = 100000;

            try
            {
                m_id = 0;
                // Each collision bumps the id and restarts the scan, ending at the smallest
                // non-negative id not already in the list; for example, ids 0, 1 and 3 give 2.
                while (overload)
                {
                    overload = false;
                    for (int i = 0; i < nodelist.Count; i++)
                    {
                        Node node = (Node)nodelist[i];
                        if (node.m_id == m_id)                      
                        {
                            overload = true;
                            m_id++;
                            break;
                        }
                    }
                }
                // With the default threshold of 3, ids 0 to 3 become level 1 children of the root,
                // and larger ids go below an existing node.
                if (m_id <= MIN_LEVEL1_NODES)
                {
                    m_parentId = rootNode;
                    m_level = 1;
                }
                else
                {
                    Node parent = null;
                    // Makes at most nodelist.Count random picks, which may repeat, and keeps the
                    // first parent whose level leaves room, so a node placed here is never deeper
                    // than MAX_LEVEL.
                    for (int times = 0; times < nodelist.Count; times++)
                    {
                        int which = r.Next(nodelist.Count);
                        parent = (Node)nodelist[which];
                        if (parent.m_level < MAX_LEVEL)
                            break;
                        else
                        {
                            parent = null;
                        }
                    }
                    if (parent != null)
                    {
                        m_parentId = parent.m_id;
                        m_level = parent.m_level + 1;
                    }
                    else
                    {
                        // -1 marks a node that found no parent at all; its parent and level keep
                        // their previous values.
                        m_id = -1;
                    }
                }
                // Levels outside 1 to 5, such as 0 on a node that was never placed, get the
                // generic name.
                switch (m_level)
                {
                    case 1:
                        m_name = string.Format("Node{0}", m_id);
                        break;
                    case 2:
                        m_name = string.Format("ProductionLine{0}", m_id);
                        break;
                    case 3:
                        m_name = string.Format("Machine{0}", m_id);
                        break;
                    case 4:
                        m_name = string.Format("Motor{0}", m_id);
                        break;
                    case 5:
                        m_name = string.Format("Bearing{0}", m_id);
                        break;
                    default:
                        m_name = string.Format("NodeName{0}", m_id);
                        break;
                  }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception carrying only the original message.
                throw new Exception(ex.Message);
            }
            // The results live in the fields; the return value is always null.
            return null;
        }

        public override string ToString()
        {
            return string.Format("id {0}, name {1}, parent {2}, key {3}, level {4}", m_id, m_name, m_parentId, m_nodeKey, m_level);
        }
    }
}
