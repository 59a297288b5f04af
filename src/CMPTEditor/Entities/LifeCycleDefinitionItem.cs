namespace CMPTEditor.Entities
{
    /// <summary>
    /// A lifecycle definition in the view's drop-down: shows its HRID and carries its GUID.
    /// </summary>
    public class LifeCycleDefinitionItem
    {
        public string HRID { get; set; }
        public string Guid { get; set; }

        public override string ToString()
        {
            return this.HRID;
        }
    }
}
