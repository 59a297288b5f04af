/*
 * Names the four grid operations: copy, paste, remove and add.
 */
using System.Windows.Forms;

namespace CMPTEditor.Source_Code.Entities
{
    public enum GridOperationType
    {
        Copy,
        Paste,
        Remove,
        Add
    }
}
