/*
 * Event data naming the vault GUID chosen in the view.
 */
using System;

namespace CMPTEditor.CustomEventArgs
{
    public class VaultSelectedEventArgs : EventArgs
    {
        public string VaultGuid { get; set; }
    }
}
