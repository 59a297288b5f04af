/*
 * Numbers system roles 0 to 5; Default is zero, so an unset SystemType reads as Default.
 */
namespace CMPTEditor.Source_Code.Entities
{
    public enum SystemType
    {
        Default = 0,
        Parameter_Comment = 1,
        Parameter_Description = 2,
        ModelLink_Footprint = 3,
        ModelLink_Symbol = 4,
        ComponentType = 5,
    }
}
