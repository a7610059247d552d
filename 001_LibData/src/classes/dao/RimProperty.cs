namespace LibData.classes.dao {
    /// <summary>
    /// A server property. The older app kept these as user settings named "properties.KEY"; see
    /// RichDbContextOld.
    /// </summary>
    public class RimProperty {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
