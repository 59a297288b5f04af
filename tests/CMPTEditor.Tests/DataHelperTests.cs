/*
 * Checks DataHelper's GUID conversions. Each ParamType must come back from its parameter-type
 * GUID. Content-type GUIDs must map back for the model-link types, and any other GUID must read as
 * Text.
 */
using System;
using CMPTEditor.Source_Code.Entities;
using CMPTEditor.Utilities;
using Xunit;

namespace CMPTEditor.Tests
{
    public class DataHelperTests
    {
        [Fact]
        public void EveryParamTypeComesBackFromItsGUID()
        {
            foreach (ParamType type in Enum.GetValues(typeof(ParamType)))
            {
                // The GUID is lower-cased first, so the lookup must ignore case.
                Assert.Equal(type, DataHelper.ParameterTypeGUIDToParamType(DataHelper.ParamTypeToParameterTypeGUID(type).ToLowerInvariant()));
            }
        }

        [Fact]
        public void ModelLinkContentTypesComeBackAndOthersReadAsText()
        {
            Assert.Equal(ParamType.SCHLIB, DataHelper.ContentTypeGUIDToParamType(DataHelper.ParamTypeToContentTypeGUID(ParamType.SCHLIB)));
            Assert.Equal(ParamType.PCBLIB, DataHelper.ContentTypeGUIDToParamType(DataHelper.ParamTypeToContentTypeGUID(ParamType.PCBLIB)));
            // A parameter-type GUID is not a content type, so it too must read as Text.
            Assert.Equal(ParamType.Text, DataHelper.ContentTypeGUIDToParamType(DataHelper.ParamTypeToParameterTypeGUID(ParamType.SCHLIB)));
            Assert.Equal(ParamType.Text, DataHelper.ParameterTypeGUIDToParamType(Guid.NewGuid().ToString()));
            Assert.Equal(ParamType.Text, DataHelper.ParameterTypeGUIDToParamType(string.Empty));
        }
    }
}
