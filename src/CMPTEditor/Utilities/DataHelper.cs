using System;
using System.Collections.Generic;
using System.Linq;
using CMPTEditor.Source_Code.Entities;

namespace CMPTEditor.Utilities
{
    /// <summary>
    /// Fixed values of the template format: the default naming template, and the GUIDs that
    /// stand for each parameter type and for the symbol and footprint model-link content types.
    /// </summary>
    public static class DataHelper
    {
        #region constants
        public const string DefaultComponentNaming = "CMP-{00000}";

        private static readonly Dictionary<ParamType, string> ParameterTypeGUIDs = new Dictionary<ParamType, string>
        {
            { ParamType.Text, "DF1E3804-C2D6-48BF-9F8D-7E0208F517DE" },
            { ParamType.Voltage, "28BDD45B-A69A-488B-957F-E97B77ACA825" },
            { ParamType.Current, "BD751D18-948D-4C5E-BF11-0A89466ACC38" },
            { ParamType.Resistance, "69D297B4-4AFC-40B3-8280-3EDBBD3700B1" },
            { ParamType.Capacitance, "D4F15116-D3FA-4AA2-BC28-F23A8908688C" },
            { ParamType.Inductance, "BED0CD93-ADE1-4941-92A9-1658B711D637" },
            { ParamType.Power, "7E6F2C73-B101-43A1-B6E0-07EE956CB1AA" },
            { ParamType.Frequency, "169049D3-AED7-461E-8932-568C8B55D4C0" },
            { ParamType.Temperature, "9E3654A4-8FE5-409D-929C-7AA6FC6B9ABF" },
            { ParamType.Decibels, "DCBF64E6-1252-41F6-9AD6-00663C92BDA8" },
            { ParamType.Percent, "6397D79F-3C4E-4F5E-AF41-490AC303BEF1" },
            { ParamType.Length, "7EB7A385-A434-409C-A272-49CA8024D4D3" },
            { ParamType.Mass, "C5EED052-99B2-4798-B0B9-7CE8A2A3C869" },
            { ParamType.Time, "04E18CF7-EF73-4F4E-AB47-806F69586FE7" },
            { ParamType.SCHLIB, "07AC2BDA-4336-48D6-AB66-744587DFF8A3" },
            { ParamType.PCBLIB, "352EE978-8A0F-47FD-9678-CB5DA3DF08CB" },
            { ParamType.ComponentType, "CCC9C09D-5185-475A-8DE1-054A621ABB77" },
        };

        private static readonly Dictionary<ParamType, string> ContentTypeGUIDs = new Dictionary<ParamType, string>
        {
            { ParamType.SCHLIB, "E630853D-434E-4066-B243-FD43BE90F216" },
            { ParamType.PCBLIB, "763B978D-C118-4D9A-9408-52208867B417" },
        };
        #endregion

        #region conversions
        public static string ParamTypeToParameterTypeGUID(ParamType type)
        {
            return ParameterTypeGUIDs[type];
        }

        public static ParamType ParameterTypeGUIDToParamType(string guid)
        {
            return FindParamType(ParameterTypeGUIDs, guid);
        }

        /// <summary>
        /// Only SCHLIB and PCBLIB have a content type; any other type gets an empty GUID.
        /// </summary>
        public static string ParamTypeToContentTypeGUID(ParamType type)
        {
            string guid;
            return ContentTypeGUIDs.TryGetValue(type, out guid) ? guid : string.Empty;
        }

        public static ParamType ContentTypeGUIDToParamType(string guid)
        {
            return FindParamType(ContentTypeGUIDs, guid);
        }

        /// <summary>
        /// An empty or unknown GUID finds nothing, and the default pair's key is Text.
        /// </summary>
        private static ParamType FindParamType(Dictionary<ParamType, string> guids, string guid)
        {
            return guids.FirstOrDefault(p => string.Equals(p.Value, guid, StringComparison.OrdinalIgnoreCase)).Key;
        }
        #endregion
    }
}
