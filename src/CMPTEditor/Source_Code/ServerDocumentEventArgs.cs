/*
 * Defines two event argument types. One carries a document's file name, a validity flag and a kind
 * string, and the other carries vault, item and revision GUIDs as strings.
 */
using System;

namespace CMPTEditor.Source_Code
{
    public class ServerDocumentEventArgs : EventArgs
    {
        public Boolean IsValid { get; set; }
        public String FileName { get; set; }
        public String ArgKind { get; set; }
    } 

    public class ServerDocumentLinkToVaultEventArgs : EventArgs
    {
        public String VaultGUID { get; set; }
        public String ItemGUID { get; set; }
        public String RevisionGUID { get; set; }
        
    }
}
