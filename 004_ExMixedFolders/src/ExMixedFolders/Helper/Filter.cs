namespace ExMixedFolders.Helper
{
    /// <summary>One condition of a filter list: a property (tag or name), the value it must contain, negated by Invert
    /// (MixJob.Gal.cs builds them from "(prop=value)(!prop=value)", MixJob.MergeContact.cs tests a contact with one).</summary>
    public class Filter
    {
        public string Property { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// Set for the "!" form of a condition.
        /// </summary>
        public bool Invert { get; set; }
    }
}
