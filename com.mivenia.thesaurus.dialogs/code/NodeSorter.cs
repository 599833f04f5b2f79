using System;
using System.Collections;
using System.Windows.Forms;

namespace com.mivenia.thesaurus.code
{
    /// <summary>
    /// Orders tree nodes by their text, ignoring case.
    /// </summary>
    public class NodeSorter : IComparer
    {
        public int Compare(object x, object y)
        {
            return string.Compare(((TreeNode)x).Text, ((TreeNode)y).Text, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
