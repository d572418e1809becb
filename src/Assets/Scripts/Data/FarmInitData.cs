/*
 * Initial farm layout: a list of positions, each with a Rotate flag.
 */
using System.ComponentModel;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Melvator.Data
{
    public class FarmInitData
    {
        public FarmInitData()
        {
        }

        public List<FarmInitPositionData> Positions { get; set; }
    }

    public class FarmInitPositionData
    {
        public FarmInitPositionData()
        {
        }

        public int Col { get; set; }
        public int Row { get; set; }
        /// <summary>
        /// With Populate, Json.NET sets Rotate from DefaultValue when the property is missing, so a
        /// missing flag reads as false.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(false)]
        public bool Rotate { get; set; }
    }
}
