/*
 * Lists the kinds of item that can be added: Parameter, Symbol, Footprint or Uknown.
 */
using System.Windows.Forms;

namespace CMPTEditor.Source_Code.Entities
{
    public enum AddItemType
    {
        Parameter,   
        Symbol,      
        Footprint,   
        Uknown       
    }
}
