namespace Torritix.Pla.P1.Common.Dto
{
    /// <summary>
    /// JsonFieldItem model.
    /// </summary>
    public class JsonFieldItem
    {
        public JsonFieldItem()
        {
            // This matches the bool default. A new item is a plain field until marked nested.
            IsNested = false;
        }

        /// <summary>
        /// Gets or sets structure element name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets structure element value.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets boolean value indicating if Structure element has a value of another <see cref="JsonFieldItem"/> 
        /// </summary>
        public bool IsNested { get; set; }
    }
}
