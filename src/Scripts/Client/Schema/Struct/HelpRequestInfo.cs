/*
 * Carries a help request's parameter value together with optional user details. Most properties
 * are marked so that Newtonsoft drops default values when writing JSON and fills those defaults in
 * when reading.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace Melvator.Struct
{
    public class UserHelpRequestInfo
    {
        public UserHelpRequestInfo()
        {
        }

        public string HelpParamValue
        {
            get;
            set;
        }

        /// <summary>
        /// IgnoreAndPopulate leaves a member out of the output when it equals its DefaultValue. It
        /// assigns that value when the member is absent on input. For these string properties, the
        /// default is null.
        /// </summary>
        [JsonProperty( DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate ), DefaultValue( null )]
        public string UserId
        {
            get; set;
        }

        [JsonProperty( DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate ), DefaultValue( null )]
        public string UserName
        {
            get; set;
        }

        [JsonProperty( DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate ), DefaultValue( null )]
        public string UserComment
        {
            get;
            set;
        }

        /// <summary>
        /// A UserLevel of 0 is not written, and a missing level reads back as 0.
        /// </summary>
        [JsonProperty( DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate ), DefaultValue( 0 )]
        public int UserLevel
        {
            get;
            set;
        }

        [JsonProperty( DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate ), DefaultValue( null )]
        public HelpRequestType HelpRequestType
        {
            get;
            set;
        }

        [JsonProperty( DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate ), DefaultValue( null )]
        public string UserProfileUrl
        {
            get;
            set;
        }

        /// <summary>
        /// The default here is true, so a missing IsProvideUserInfo reads as true and only a false
        /// value is written. The parameterless constructor itself leaves this property false until
        /// it is set or populated.
        /// </summary>
        [JsonProperty( DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate ), DefaultValue( true )]
        public bool IsProvideUserInfo
        {
            get;
            set;
        }
    }
}
