/*
 * Four byte settings read from JSON, forming two offset and length pairs, exposed through
 * read-only properties. The internal fields let code in the same assembly set them directly, and
 * each value lies in 0 to 255.
 */
using Newtonsoft.Json;

namespace models.flash_partition_model
{
    [JsonObject(MemberSerialization.OptIn)]
    public class NandOobFreeType
    {
        [JsonProperty(PropertyName = "dt_offset")]
        internal byte _dt_offset;
        [JsonProperty(PropertyName = "dt_length")]
        internal byte _dt_length;
        [JsonProperty(PropertyName = "check_offset")]
        internal byte _check_offset;
        [JsonProperty(PropertyName = "check_length")]
        internal byte _check_length;

        public byte dateTimeOffset { get { return _dt_offset; } }
        public byte dateTimeLength { get { return _dt_length; } }
        public byte checkOffset { get { return _check_offset; } }
        public byte checkLength { get { return _check_length; } }
    }
}
