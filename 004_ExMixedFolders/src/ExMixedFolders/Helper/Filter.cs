namespace ExMixedFolders.Helper
{
    /// <summary>One condition of a filter list: a property (tag or name), the value it must contain, negated by Invert
    /// (MixJob.16.cs builds them from "(prop=value)(!prop=value)", MixJob.22.cs tests a contact with one).</summary>
    public class Filter
    {
        public string Property { get; set; }
        public string Value { get; set; }
        public bool Invert { get; set; }
    }
}
