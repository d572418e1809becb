/*
 * Base record of a typed data id and a count. IgnoreAndPopulate omits a null DataId and a zero
 * Count from the JSON, and restores those defaults when the keys are absent.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Melvator.Data;
using Melvator.Types;

namespace Melvator.Struct
{
    public class DataInfo
    {
        public DataInfo()
        {
        }

        public ObjectType ObjectType { get; set; }

        [JsonProperty(DefaultValueHandling=DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue((string)null)]
        public string DataId { get; set; }

        [JsonProperty(DefaultValueHandling=DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0)]
        public int Count { get; set; }
    }
}
