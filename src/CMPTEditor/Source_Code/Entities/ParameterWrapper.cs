namespace CMPTEditor.Source_Code.Entities
{
    /// <summary>
    /// One row of the parameter grid. SystemType tells which template list the row is saved to.
    /// </summary>
    public class ParameterWrapper
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string DefaultValue { get; set; }
        public ParamType Type { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsRequired { get; set; }
        public bool IsVisible { get; set; }
        public SystemType SystemType { get; set; }

        public ParameterWrapper Clone()
        {
            return (ParameterWrapper)this.MemberwiseClone();
        }
    }
}
