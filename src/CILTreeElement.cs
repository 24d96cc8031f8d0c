using System.Windows.Forms;

namespace Interlayer
{
    /// <summary>
    /// A node of the migration tree, showing one native object of the structure.
    /// </summary>
    public class CILTreeElement : TreeNode
    {
        /// <summary>
        /// The object the node shows (a structure object that begins with a CFDObjectInfo), or null
        /// for a node that groups others.
        /// </summary>
        public unsafe void* m_pObject;

        public unsafe CILTreeElement(string text, void* pObject)
            : base(text)
        {
            m_pObject = pObject;
        }

        /// <summary>
        /// Shows the object's current name, and updates the child nodes.
        /// </summary>
        public unsafe void Update()
        {
            if (m_pObject != null)
            {
                Text = ((CFDObjectInfo*)m_pObject)->m_strName.ToString();
            }

            foreach (TreeNode node in Nodes)
            {
                (node as CILTreeElement)?.Update();
            }
        }
    }
}
