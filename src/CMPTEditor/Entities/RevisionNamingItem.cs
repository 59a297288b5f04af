namespace CMPTEditor.Entities
{
    /// <summary>
    /// A revision naming scheme in the view's drop-down: shows its HRID and carries its GUID.
    /// </summary>
    public class RevisionNamingItem
    {
        public string HRID { get; set; }
        public string Guid { get; set; }

        public override string ToString()
        {
            return this.HRID;
        }
    }
}
