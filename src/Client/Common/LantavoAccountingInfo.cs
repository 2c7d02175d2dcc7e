namespace De.Lantavo.Client.Common {
    /// <summary>
    /// Contains an accounting input value and the accounting tag id it belongs to.
    /// </summary>
    public class LantavoAccountingInfo {
        /// <summary>
        /// Get the accounting input value.
        /// </summary>
        public string Value { get; private set; }
        
        /// <summary>
        /// Get the accounting tag id which belongs to the value.
        /// </summary>
        public int TagId { get; private set; }
        
        /// <summary>
        /// Neither argument is checked; a null value or any tag id is stored as given.
        /// </summary>
        public LantavoAccountingInfo(string value, int tagId) {
            Value = value;
            TagId = tagId;
        }
    }
}
