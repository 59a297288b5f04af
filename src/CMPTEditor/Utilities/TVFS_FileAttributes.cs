/*
 * Mirrors a native file attribute record for interop marshalling. Its fields are laid out in
 * declared order and packed on one-byte boundaries, so no padding is inserted between them.
 */
using System;
using System.Runtime.InteropServices;

namespace CMPTEditor.Utilities
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TVFS_FileAttributes
    {
        public Int32 ID;
        public Int32 ParentID;
        /// <summary>
        /// Strings marshal as BSTRs.
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public String Name;
        public Int32 Attributes;
        public Int32 Size;
        [MarshalAs(UnmanagedType.BStr)]
        public String Description;
        [MarshalAs(UnmanagedType.BStr)]
        public String Comments;
        [MarshalAs(UnmanagedType.BStr)]
        public String EditorName;
        public Double Created;          //double precision float (8 bytes in memory)
        public Double Modified;
        public Double Accessed;
        /// <summary>
        /// These are inline arrays of ten elements each, stored within the structure rather than
        /// reached by pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public String[] TextFields;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public Double[] NumberFields;
    }
}
