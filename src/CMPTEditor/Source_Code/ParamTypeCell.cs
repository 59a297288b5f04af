using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using CMPTEditor.Source_Code.Entities;

namespace CMPTEditor.Source_Code
{
    /// <summary>
    /// The grid's type cell, listing each ParamType by its Description. Mono's combo cell neither
    /// starts its editor at the cell's own type nor maps the chosen text back through the list, so
    /// an edit would end on another row's type or fail; this cell does both.
    /// </summary>
    public class ParamTypeCell : DataGridViewComboBoxCell
    {
        #region public functions
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            ((ComboBox)this.DataGridView.EditingControl).SelectedValue = this.GetValue(rowIndex);
        }

        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            return ((IEnumerable<KeyValuePair<ParamType, string>>)this.DataSource).First(t => t.Value == (string)formattedValue).Key;
        }
        #endregion
    }
}
